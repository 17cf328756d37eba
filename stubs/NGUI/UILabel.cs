// Stand-in for NGUI's UILabel (outside library, not served by any registry): holds its values.
using UnityEngine;

public class UILabel : UIWidget
{
	public string text { get; set; } = "";
	public Color effectColor = Color.black;
	public int fontSize = 20;
}
