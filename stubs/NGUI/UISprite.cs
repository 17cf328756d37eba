// Stand-in for NGUI's UISprite (outside library, not served by any registry): holds its sprite name; its atlas
// (art the stand-in does not have) is a UIAtlas on the same object, added when first asked for.
public class UISprite : UIBasicSprite
{
	public string spriteName;
	UIAtlas mAtlas;

	public UIAtlas atlas
	{
		get
		{
			if (mAtlas == null)
				mAtlas = gameObject.GetComponent<UIAtlas>() ?? gameObject.AddComponent<UIAtlas>();
			return mAtlas;
		}
	}
}
