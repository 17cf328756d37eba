/*
 * Artifact that adds startingBoost to the startingBoost value held on
 * GameManager.Instance.playerManager on resolve and subtracts it on revert.
 */
using UnityEngine;

public class StartingBoostArtifact: Artifact
{
    public float startingBoost;

	public StartingBoostArtifact(string id): base (id)
	{
        ResolveRoutine = new VoidDelegate(ResolveEffect);
        Revert = new VoidDelegate(RevertEffect);
    }

    public void RevertEffect()
    {
        GameManager.Instance.playerManager.startingBoost -= startingBoost;
    }

    public void ResolveEffect()
    {
        // The description's {0} placeholder gets the current startingBoost formatted by
        // MathUtil.GetNumericString.
        description = StringsFactory.Instance.GetString(id + "_DESC", new string[] { MathUtil.GetNumericString(startingBoost) });
        
        GameManager.Instance.playerManager.startingBoost += startingBoost;
    }

    public override void UpdateValues()
    {
        // Rescaling between resolve and revert changes the amount taken back.
        startingBoost = MathUtil.GetArtifactScaledValue(this, startingBoost);
        
        cost = MathUtil.GetArtifactCost(this);
    }

    public override Artifact Copy()
    {
        StartingBoostArtifact artifact = new StartingBoostArtifact(id);

        Artifact.CopyAttributes(this, artifact);
        
        artifact.startingBoost = startingBoost;

        return artifact;
    }
}
