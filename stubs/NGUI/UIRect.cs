// Stand-in for NGUI's UIRect (outside library, not served by any registry): plain stand-in; anchors are not
// laid out here, so setting or resetting them changes nothing.
using UnityEngine;

public class UIRect : MonoBehaviour
{
	public void SetAnchor(Transform t) { }

	public void ResetAnchors() { }

	public void ResetAndUpdateAnchors() { }
}
