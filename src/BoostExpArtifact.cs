/// <summary>
/// Adds addBoost to the shared MathUtil.addBoost. The constructor wires the revert and resolve
/// routines used by LevelUp, so the old boost is removed before the rescaled one is added. The
/// description receives the boost formatted by MathUtil.GetNumericString.
/// </summary>
public class BoostExpArtifact : Artifact {
    public float addBoost;

    public BoostExpArtifact(string id)
        : base(id) {
            ResolveRoutine = ResolveEffect;
        Revert = RevertEffect;
    }
    public void RevertEffect() {
        MathUtil.addBoost -= addBoost;
    }

    public void ResolveEffect () {
        description = Singleton<StringsFactory>.Instance.GetString(id + "_DESC", new string[]{ MathUtil.GetNumericString(addBoost) });
        MathUtil.addBoost += addBoost;
    }

    public override void UpdateValues() {
        // Rescaled from the current boost after the level has changed.
        addBoost = MathUtil.GetArtifactScaledValue(this, addBoost);
        cost = MathUtil.GetArtifactCost(this);
    }

    public override Artifact Copy() {
        var copy = new BoostExpArtifact(id);
        CopyAttributes(this, copy);
        copy.addBoost = addBoost;
        return copy;
    }
}
