using UnityEngine;

/// <summary>
/// Artifact that raises the player's gold multiplier while active.
/// </summary>
public class ResourceArtifact: Artifact
{
    public string resourcName;
    public float resourceMultiplier;

	public ResourceArtifact(string id): base (id)
	{
        ResolveRoutine = new VoidDelegate(ResolveEffect);
        Revert = new VoidDelegate(RevertEffect);
    }

    public void RevertEffect()
    {
        // Must pass the same amount that resolve added, or the multiplier is left changed.
        GameManager.Instance.playerManager.RemoveResourceMultiplier("Gold", resourceMultiplier);
    }

    public void ResolveEffect()
    {
        // The description shows the multiplier as a percentage, e.g. 0.5 shows "50".
        description = StringsFactory.Instance.GetString(id + "_DESC", new string[] { ( (int) (resourceMultiplier * 100)).ToString() });
        
        // A multiplier of 0.5 gives half as much gold again.
        GameManager.Instance.playerManager.AddResourceMultiplier("Gold", resourceMultiplier);
    }

    public override void UpdateValues()
    {
        resourceMultiplier = MathUtil.GetArtifactScaledValue(this, resourceMultiplier);
        
        cost = MathUtil.GetArtifactCost(this);
    }

    public override Artifact Copy()
    {
        ResourceArtifact artifact = new ResourceArtifact(id);

        Artifact.CopyAttributes(this, artifact);
        
        artifact.resourcName = resourcName;
        
        artifact.resourceMultiplier = resourceMultiplier;

        return artifact;
    }
}
