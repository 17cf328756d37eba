/*
 * Artifact that adds addTapdamage to the static MathUtil.addTapDamage on resolve and subtracts it
 * on revert.
 */
using UnityEngine;

public class TapDamageArtifact: Artifact
{
    public float addTapdamage;

	public TapDamageArtifact(string id): base (id)
	{
        ResolveRoutine = new VoidDelegate(ResolveEffect);
        Revert = new VoidDelegate(RevertEffect);
    }

    public void RevertEffect()
    {
        MathUtil.addTapDamage -= addTapdamage;
    }

    public void ResolveEffect()
    {
        // Rebuilt on each resolve so the {0} placeholder shows addTapdamage as it is then.
        description = StringsFactory.Instance.GetString(id + "_DESC", new string[] { MathUtil.GetNumericString(addTapdamage) });
        
        MathUtil.addTapDamage += addTapdamage;
    }

    public override void UpdateValues()
    {
        // Rescaling between resolve and revert changes what revert subtracts, leaving the shared
        // total off by the difference.
        addTapdamage = MathUtil.GetArtifactScaledValue(this, addTapdamage);
        
        cost = MathUtil.GetArtifactCost(this);
    }

    public override Artifact Copy()
    {
        TapDamageArtifact artifact = new TapDamageArtifact(id);

        // CopyAttributes handles the base fields; the subclass field is copied separately.
        Artifact.CopyAttributes(this, artifact);
        
        artifact.addTapdamage = addTapdamage;

        return artifact;
    }
}
