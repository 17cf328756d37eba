// Stand-in for NGUI's UIWidget (outside library, not served by any registry): holds its colour, depth and
// size; its corners and centre come from the transform's position and the size (centre pivot).
using UnityEngine;

public class UIWidget : UIRect
{
	public Color color = Color.white;
	public int depth;
	public int width = 100;
	int height = 100;

	public float alpha { get { return color.a; } set { color.a = value; } }

	public void SetDimensions(int w, int h) { width = w; height = h; }

	/// <summary>Bottom-left, top-left, top-right, bottom-right.</summary>
	public Vector3[] worldCorners
	{
		get
		{
			Vector3 p = transform.position;
			float x = width / 2f, y = height / 2f;
			return new[] { p + new Vector3(-x, -y), p + new Vector3(-x, y), p + new Vector3(x, y), p + new Vector3(x, -y) };
		}
	}

	public Vector3 worldCenter { get { return transform.position; } }
}
