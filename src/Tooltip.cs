/*
 * Moves the window background to pos and copies each text into the label with the same index, so
 * labels must be at least as many as texts.
 */
using UnityEngine;

public class Tooltip : MonoBehaviour {
    public UIWidget windowBG;
    public System.Collections.Generic.List<UILabel> labels;
    public void Init( Vector3 pos, System.Collections.Generic.List<string> texts ) {
        windowBG.transform.position = pos;
        for (int i = 0; i < texts.Count; i++) {
            labels[i].text = texts[i];
        }
    }
}
