/// <summary>
/// Adds its reduction to the shared MathUtil.speedReduction. The constructor wires ResolveRoutine
/// and Revert so that LevelUp can subtract the old value, rescale it, and add it back. The
/// description shows the reduction as a truncated percentage, so 0.157 appears as 15.
/// </summary>
public class AttackSpeedArtifact : Artifact {
    public float reduction;

    public AttackSpeedArtifact(string id)
        : base(id) {
            ResolveRoutine = ResolveEffect;
        Revert = RevertEffect;
    }
    public void RevertEffect() {
        MathUtil.speedReduction -= reduction;
    }

    public void ResolveEffect () {
        description = Singleton<StringsFactory>.Instance.GetString(id + "_DESC", new string[]{ ((int)(reduction * 100)).ToString() });
        MathUtil.speedReduction += reduction;
    }

    public override void UpdateValues() {
        // Recomputed from this artifact and its current value after LevelUp has already raised the
        // level.
        reduction = MathUtil.GetArtifactScaledValue(this, reduction);
        cost = MathUtil.GetArtifactCost(this);
    }

    public override Artifact Copy() {
        var copy = new AttackSpeedArtifact(id);
        CopyAttributes(this, copy);
        copy.reduction = reduction;
        return copy;
    }
}
