/*
 * Artifact that raises the shared MathUtil.addDps bonus by addDps on resolve and lowers it by the
 * same field on revert.
 */
using UnityEngine;

public class PartyDpsArtifact: Artifact
{
    public float addDps;

	public PartyDpsArtifact(string id): base (id)
	{
        ResolveRoutine = new VoidDelegate(ResolveEffect);
        Revert = new VoidDelegate(RevertEffect);
    }

    public void RevertEffect()
    {
        MathUtil.addDps -= addDps;
    }

    public void ResolveEffect()
    {
        description = StringsFactory.Instance.GetString(id + "_DESC", new string[] { MathUtil.GetNumericString(addDps) });
        
        MathUtil.addDps += addDps;
    }
    

    public override void UpdateValues()
    {
        // Revert subtracts whatever addDps holds at that time, so rescaling between resolve and
        // revert leaves MathUtil.addDps off by the difference.
        addDps = MathUtil.GetArtifactScaledValue(this, addDps);
        
        cost = MathUtil.GetArtifactCost(this);
    }

    public override Artifact Copy()
    {
        PartyDpsArtifact artifact = new PartyDpsArtifact(id);

        Artifact.CopyAttributes(this, artifact);
        
        artifact.addDps = addDps;

        return artifact;
    }
}
