// Stand-in for NGUI's UITable (outside library, not served by any registry): Reposition lays its active
// children down a column, one cell apart.
using UnityEngine;

public class UITable : MonoBehaviour
{
	float cellHeight = 100f;

	public void Reposition()
	{
		int i = 0;
		foreach (Transform child in transform)
			if (child.gameObject.activeSelf)
				child.localPosition = new Vector3(0f, -cellHeight * i++, 0f);
	}
}
