// Stand-in for 2D Toolkit's tk2dSprite (outside library, not served by any registry): holds its values.
using UnityEngine;

public class tk2dSprite : MonoBehaviour
{
	public Color color = Color.white;
	public Vector3 scale = new Vector3(1f, 1f, 1f);
	public int SortingOrder;
}
