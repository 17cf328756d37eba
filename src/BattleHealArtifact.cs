/// <summary>
/// Adds addRegen to the shared MathUtil.addRegen. Revert and ResolveEffect are wired in the
/// constructor so that LevelUp swaps the old amount for the rescaled one without stacking. The
/// localized description receives the amount formatted by MathUtil.GetNumericString.
/// </summary>
public class BattleHealArtifact : Artifact {
    public float addRegen;

    public BattleHealArtifact(string id)
        : base(id) {
            ResolveRoutine = ResolveEffect;
        Revert = RevertEffect;
    }
    public void RevertEffect() {
        MathUtil.addRegen -= addRegen;
    }

    public void ResolveEffect () {
        description = Singleton<StringsFactory>.Instance.GetString(id + "_DESC", new string[]{ MathUtil.GetNumericString(addRegen) });
        MathUtil.addRegen += addRegen;
    }

    public override void UpdateValues() {
        // Scaled from the current amount, so each level builds on the previous level's value.
        addRegen = MathUtil.GetArtifactScaledValue(this, addRegen);
        cost = MathUtil.GetArtifactCost(this);
    }

    public override Artifact Copy() {
        var copy = new BattleHealArtifact(id);
        CopyAttributes(this, copy);
        copy.addRegen = addRegen;
        return copy;
    }
}
