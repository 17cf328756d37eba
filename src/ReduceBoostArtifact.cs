/*
 * Artifact that adds reduction to the static MathUtil.boostReduction on resolve and subtracts it
 * on revert.
 */
using UnityEngine;

public class ReduceBoostArtifact: Artifact
{
    public float reduction;

	public ReduceBoostArtifact(string id): base (id)
	{
        ResolveRoutine = new VoidDelegate(ResolveEffect);
        Revert = new VoidDelegate(RevertEffect);
    }

    public void RevertEffect()
    {
        MathUtil.boostReduction -= reduction;
    }

    public void ResolveEffect()
    {
        // Shows reduction as a whole percentage: 1 shows "100" and 2 shows "200"; the int cast
        // truncates, so 0.015 shows "1".
        description = StringsFactory.Instance.GetString(id + "_DESC", new string[] { ((int)(reduction * 100)).ToString() });
        
        MathUtil.boostReduction += reduction;
    }

    public override void UpdateValues()
    {
        // Rescaling changes what revert will later subtract.
        reduction = MathUtil.GetArtifactScaledValue(this, reduction);
        
        cost = MathUtil.GetArtifactCost(this);
    }

    public override Artifact Copy()
    {
        ReduceBoostArtifact artifact = new ReduceBoostArtifact(id);

        Artifact.CopyAttributes(this, artifact);
        
        artifact.reduction = reduction;

        return artifact;
    }
}
