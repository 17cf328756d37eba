// Stand-in for NGUI's UIAtlas and UISpriteData (outside library, not served by any registry): plain stand-in
// without art, so every sprite name is found.
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	public UISpriteData GetSprite(string name) { return new UISpriteData(); }
}

public class UISpriteData { }
