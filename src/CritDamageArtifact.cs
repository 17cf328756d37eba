/*
 * Adds addCrit to the player manager's critBuff on the GameManager singleton rather than to a
 * MathUtil static. The revert and resolve routines are wired in the constructor, so LevelUp
 * removes the previous bonus before the rescaled one is added. The description receives the bonus
 * formatted by GetNumericString.
 */
using UnityEngine;

public class CritDamageArtifact : Artifact {
    public float addCrit;

    public CritDamageArtifact(string id)
        : base(id) {
            ResolveRoutine = ResolveEffect;
        Revert = RevertEffect;
    }
    public void RevertEffect() {
        // Requires GameManager.playerManager to exist, which Start sets up before any level-up.
        Singleton<GameManager>.Instance.playerManager.critBuff -= addCrit;
    }

    public void ResolveEffect () {
        description = Singleton<StringsFactory>.Instance.GetString(id + "_DESC", new string[]{ MathUtil.GetNumericString(addCrit) });
        Singleton<GameManager>.Instance.playerManager.critBuff += addCrit;
    }

    public override void UpdateValues() {
        addCrit = MathUtil.GetArtifactScaledValue(this, addCrit);
        cost = MathUtil.GetArtifactCost(this);
    }

    public override Artifact Copy() {
        var copy = new CritDamageArtifact(id);
        CopyAttributes(this, copy);
        copy.addCrit = addCrit;
        return copy;
    }
}
