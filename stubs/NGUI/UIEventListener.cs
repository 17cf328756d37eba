// Stand-in for NGUI's UIEventListener (outside library, not served by any registry): holds the handlers the
// host calls when it taps the object.
using UnityEngine;

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);

	public BoolDelegate onPress;
	public VoidDelegate onClick;
	public BoolDelegate onHover;

	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null)
			listener = go.AddComponent<UIEventListener>();
		return listener;
	}
}
