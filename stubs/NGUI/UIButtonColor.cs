// Stand-in for NGUI's UIButtonColor (outside library, not served by any registry): tints the widget on its
// object with the colour of its state (default colour when normal, grey when disabled).
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public enum State { Normal, Disabled }

	public Color defaultColor = Color.white;
	internal State state;

	public void SetState(State state, bool instant)
	{
		this.state = state;
		UpdateColor(instant);
	}

	public void UpdateColor(bool instant)
	{
		UIWidget w = (UIWidget)gameObject.Find(typeof(UIWidget));
		if (w != null)
			w.color = state == State.Normal ? defaultColor : Color.gray;
	}
}
