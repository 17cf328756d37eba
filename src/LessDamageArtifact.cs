/*
 * Artifact that adds its lessDamage amount to the static MathUtil.lessDamage total on resolve and
 * takes the same amount back on revert.
 */
using UnityEngine;

public class LessDamageArtifact: Artifact
{
    public float lessDamage;

	public LessDamageArtifact(string id): base (id)
	{
        ResolveRoutine = new VoidDelegate(ResolveEffect);
        Revert = new VoidDelegate(RevertEffect);
    }

    public void RevertEffect()
    {
        MathUtil.lessDamage -= lessDamage;
    }

    public void ResolveEffect()
    {
        // The description is rebuilt on each resolve so the {0} placeholder shows the current,
        // possibly rescaled, value.
        description = StringsFactory.Instance.GetString(id + "_DESC", new string[] { MathUtil.GetNumericString(lessDamage) });
        
        MathUtil.lessDamage += lessDamage;
    }

    public override void UpdateValues()
    {
        // Changing lessDamage while resolved makes revert subtract the new amount, not the one
        // added.
        lessDamage = MathUtil.GetArtifactScaledValue(this, lessDamage);
        
        cost = MathUtil.GetArtifactCost(this);
    }

    public override Artifact Copy()
    {
        LessDamageArtifact artifact = new LessDamageArtifact(id);

        Artifact.CopyAttributes(this, artifact);
        
        artifact.lessDamage = lessDamage;

        return artifact;
    }
}
