/*
 * Cycles a label through a list of strings by fading it in and out forever with a yoyo tween. Each
 * half-loop increments textCount, and the text changes after every full fade-in and fade-out to
 * index textCount/2, wrapping to 0. Example with three strings: counts 2, 4 and 6 show items 1, 2
 * and 0.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class TextFlasher : MonoBehaviour {
    public UILabel label;
    public List<string> text;
    public float duration;
    public bool started;
    Tween labelTween;
    int textCount;

    /// <summary>
    /// Kills the infinite tween so it does not keep running on a disabled object.
    /// </summary>
    void OnDisable() {
        if (labelTween != null)
            labelTween.Kill();
    }

    void OnEnable() {
        Flash();
    }

    public void Flash() {
        if(!started)
            return;
        textCount = 0;
        label.text = text[textCount];
        label.color = Color.clear;
        labelTween = DOTween.To(() => label.color, c => label.color = c, Color.white, duration).SetLoops(-1, LoopType.Yoyo).OnStepComplete(delegate {
            textCount++;
            if(textCount % 2 == 0) {
                var num = textCount / 2;
                if(num == text.Count) {
                    num = 0;
                    textCount = 0;
                }
                label.text = text[num];
            }
        });
    }
}
