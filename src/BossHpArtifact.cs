/// <summary>
/// Adds its reduction to the shared MathUtil.bossHpReduction. Through the constructor-wired
/// routines, LevelUp first subtracts the old reduction, then adds the rescaled value. Unlike the
/// attack-speed artifact, the description receives the raw value formatted by GetNumericString
/// rather than a percentage.
/// </summary>
public class BossHpArtifact : Artifact {
    public float reduction;

    public BossHpArtifact(string id)
        : base(id) {
            ResolveRoutine = ResolveEffect;
        Revert = RevertEffect;
    }
    public void RevertEffect() {
        MathUtil.bossHpReduction -= reduction;
    }

    public void ResolveEffect () {
        description = Singleton<StringsFactory>.Instance.GetString(id + "_DESC", new string[]{ MathUtil.GetNumericString(reduction) });
        MathUtil.bossHpReduction += reduction;
    }

    public override void UpdateValues() {
        // Rescaled from the current reduction once LevelUp has raised the level.
        reduction = MathUtil.GetArtifactScaledValue(this, reduction);
        cost = MathUtil.GetArtifactCost(this);
    }

    public override Artifact Copy() {
        var copy = new BossHpArtifact(id);
        CopyAttributes(this, copy);
        copy.reduction = reduction;
        return copy;
    }
}
