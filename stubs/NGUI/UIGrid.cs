// Stand-in for NGUI's UIGrid (outside library, not served by any registry): lays its active children in a
// row, one cell apart, when asked or when repositionNow is set.
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public bool repositionNow;
	float cellWidth = 200f;

	void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	public void Reposition()
	{
		int i = 0;
		foreach (Transform child in transform)
			if (child.gameObject.activeSelf)
				child.localPosition = new Vector3(cellWidth * i++, 0f, 0f);
	}
}
