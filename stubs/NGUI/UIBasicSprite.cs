// Stand-in for NGUI's UIBasicSprite (outside library, not served by any registry): holds its values.
using UnityEngine;

public class UIBasicSprite : UIWidget
{
	public float fillAmount = 1f;
	public Vector4 drawRegion = new Vector4(0f, 0f, 1f, 1f);
}
