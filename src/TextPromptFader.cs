/*
 * Animates a pooled damage-number label. Init sets size and colors on every call, so nothing
 * carries over from the previous use. It then picks an animation set by source string and despawns
 * the label into the "UI" pool after 1.6 seconds. Critical tap hits arc, fade more slowly and
 * shake the camera. Skill damage is yellow and grows then shrinks. Attack damage springs and may
 * shake. Unknown sources are logged and get a shorter spring.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
// generates the fading arc when dealing damage

public class TextPromptFader : MonoBehaviour {
    UILabel label;
    public void Init(string text, string source, bool crit = false) {
        label = GetComponent<UILabel>();
        label.text = text;
        label.fontSize = 23;
        label.color = Color.white;
        label.effectColor = Color.black;
        if(source == "TapDamage") {
            label.color = new Color(0.9f, 1, 1, 1);
            if(crit) {
                label.effectColor = new Color(0, 0, 0.8f, 1);
                label.fontSize = 28;
                // A two-stage arc of 0.375 s plus 0.28 s, which ends well within the 1.5 s fade.
                ArcText(.375f);
                FadeText(1.5f);
                CritShake();
            }
            else {
                SpringText(0.8f);
                FadeText(0.9f);
            }
        }
        else if(source == "SkillDamage") {
            label.color = Color.yellow;
            label.fontSize = 25;
            GrowShrinkText(1.3f, 1.5f);
            FadeText(1.4f);
        }
        else if(source == "AttackDamage") {
            SpringText(0.8f);
            FadeText(0.9f);
            if(crit) {
                CritShake();
            }
        }
        else {
            Debug.Log("TextPromptFader can't find source string: " + source);
            SpringText(0.7f);
            FadeText(0.9f);
        }
        // Started by method name, so the string must match the Despawn coroutine. The 1.6 s delay
        // outlasts the longest fade here (1.5 s).
        StartCoroutine("Despawn", 1.6f);
    }

    void FadeText(float t) {
        DOTween.To(() => label.color, c => label.color = c, Color.clear, t).SetEase(Ease.InExpo);
    }

    void GrowShrinkText(float t, float size) {
        // Grows with overshoot for half of t, then shrinks to zero for the other half. For skill
        // damage t is 1.3, giving 0.65 s each.
        label.transform.DOScale(new Vector3(size, size, 1), t * .5f).SetEase(Ease.OutBack).OnComplete(delegate () {
            label.transform.DOScale(new Vector3(0f, 0f, 1), t * .5f);
        });
    }

    void SpringText(float t) {
        // Drifts 0.4 units left with a small random vertical offset.
        var targetPos = label.transform.position + new Vector3(-.4f, Random.Range(0.2f, -0.2f), 0);
        label.transform.DOMove(targetPos, t).SetEase(Ease.OutCirc);
    }

    /// <summary>
    /// A three-point Catmull-Rom path going up-left and then down-left. On completion the same path
    /// array is refilled with a quarter-size arc from the new position and played for 0.75 of t.
    /// </summary>
    void ArcText(float t) {
        Vector3[] path = new Vector3[3];
        var firstPos = new Vector3(-.4f, 0.26f, 0);
        var secPos = new Vector3(-.6f, 0.06f, 0);

        path[0] = label.transform.position;
        path[1] = label.transform.position + firstPos;
        path[2] = label.transform.position + secPos;
        label.transform.DOPath(path, t, PathType.CatmullRom).SetEase(Ease.OutSine).OnComplete(delegate () {
            path[0] = label.transform.position;
            path[1] = label.transform.position + new Vector3(firstPos.x * .25f, firstPos.y * .25f, 0);
            path[2] = label.transform.position + new Vector3(secPos.x * .25f, secPos.y * .25f, 0);
            label.transform.DOPath(path, t * .75f, PathType.CatmullRom).SetEase(Ease.OutSine);
        });
    }

    /// <summary>
    /// Instance field, so it only stops this label from restarting its own shake while one is still
    /// running.
    /// </summary>
    bool critBool;
    void CritShake() {
        var cam = Singleton<GameManager>.Instance.viewManager.mainCam.transform;
        if(critBool)
            return;
        critBool = true;
        // A stronger 0.15 s shake followed by a weaker 0.1 s one. The flag clears only after the
        // second shake completes.
        cam.DOShakePosition(.15f, 1.25f, 10, 90).OnComplete(delegate () {
            cam.DOShakePosition(.1f, .75f, 10, 90).OnComplete(delegate () {
                critBool = false;
            });
        });
    }

    IEnumerator Despawn(float t) {
        yield return new WaitForSeconds(t);
        Singleton<GameManager>.Instance.Despawn("UI", label.transform);
    }
}
