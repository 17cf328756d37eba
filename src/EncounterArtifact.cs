/*
 * Adds encounterCoef to the shared MathUtil.encounterLevelCoef. The constructor-wired revert and
 * resolve routines let LevelUp swap the old coefficient for the rescaled one. Its description
 * takes no format arguments, so the displayed text does not change with the level.
 */
using UnityEngine;
//increases encounter level

public class EncounterArtifact : Artifact {
    public float encounterCoef;

    public EncounterArtifact(string id)
        : base(id) {
            ResolveRoutine = ResolveEffect;
        Revert = RevertEffect;
    }
    public void RevertEffect() {
        MathUtil.encounterLevelCoef -= encounterCoef;
    }

    public void ResolveEffect () {
        description = Singleton<StringsFactory>.Instance.GetString(id + "_DESC");
        MathUtil.encounterLevelCoef += encounterCoef;
    }

    public override void UpdateValues() {
        // Rescaled from the current coefficient after the level has changed.
        encounterCoef = MathUtil.GetArtifactScaledValue(this, encounterCoef);
        cost = MathUtil.GetArtifactCost(this);
    }

    public override Artifact Copy() {
        var copy = new EncounterArtifact(id);
        CopyAttributes(this, copy);
        copy.encounterCoef = encounterCoef;
        return copy;
    }
}
