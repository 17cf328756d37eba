/*
 * Artifact that adds its reduction to the static MathUtil.enemyHpReduction total when resolved and
 * subtracts the same amount when reverted, so the two calls must come in pairs.
 */
using UnityEngine;

public class EnemyHpArtifact: Artifact
{
    public float reduction;

	public EnemyHpArtifact(string id): base (id)
	{
        ResolveRoutine = new VoidDelegate(ResolveEffect);
        Revert = new VoidDelegate(RevertEffect);
    }

    public void RevertEffect()
    {
        MathUtil.enemyHpReduction -= reduction;
    }

    public void ResolveEffect()
    {
        description = StringsFactory.Instance.GetString(id + "_DESC", new string[] { MathUtil.GetNumericString(reduction) });
        
        MathUtil.enemyHpReduction += reduction;
    }

    public override void UpdateValues()
    {
        // Replaces reduction with a value scaled from the current one; doing this between resolve
        // and revert would remove a different amount than was added.
        reduction = MathUtil.GetArtifactScaledValue(this, reduction);
        
        cost = MathUtil.GetArtifactCost(this);
    }

    public override Artifact Copy()
    {
        EnemyHpArtifact artifact = new EnemyHpArtifact(id);

        Artifact.CopyAttributes(this, artifact);
        
        artifact.reduction = reduction;

        return artifact;
    }
}
