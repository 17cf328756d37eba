// Stand-in for NGUI's NGUITools (outside library, not served by any registry): plain stand-in over the
// engine's objects.
using UnityEngine;

public static class NGUITools
{
	/// <summary>A clone of the prefab under the parent, at its origin with unit scale.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab);
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localScale = new Vector3(1f, 1f, 1f);
		return go;
	}

	public static void SetActive(GameObject go, bool state) { go.SetActive(state); }

	public static void SetActiveSelf(GameObject go, bool state)
	{
		if (go.activeSelf != state)
			go.SetActive(state);
	}

	/// <summary>A game object is hidden and leaves its parent at once (grids stop counting it); it is destroyed at the end of the frame.</summary>
	public static void Destroy(Object obj)
	{
		GameObject go = obj as GameObject;
		if (go != null)
		{
			go.SetActive(false);
			go.transform.parent = null;
		}
		Object.Destroy(obj);
	}

	public static void DestroyImmediate(Object obj)
	{
		Destroy(obj);
	}
}
