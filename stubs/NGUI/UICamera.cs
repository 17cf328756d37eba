// Stand-in for NGUI's UICamera (outside library, not served by any registry): the camera on its object, and
// whether the host's current tap is on an interface object.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	/// <summary>Set by the host while its tap is on an interface object.</summary>
	internal static bool overUI;

	public static bool isOverUI { get { return overUI; } }

	public Camera cachedCamera { get { return GetComponent<Camera>(); } }
}
