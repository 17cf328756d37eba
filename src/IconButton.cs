/*
 * Wraps an NGUI button with its sprite and label so callers can set the text, the icon, the
 * enabled state and press or click callbacks. Press handlers also set the shared
 * Constants.GUI_MODE flag while the button is held.
 */
using UnityEngine;

public class IconButton : MonoBehaviour
{
	public delegate void VoidDelegate ();

	public UIButton button;
	public UISprite sprite;
	public UILabel label;

    public void SetText(string text)
	{
		label.text = text;
	}

	/// <summary>
	/// Uses spriteName only if the atlas has it, otherwise defaultSprite; if that is null or empty,
	/// nothing changes.
	/// </summary>
	public virtual void SetSprite(string spriteName, string defaultSprite = null)
	{
		UISpriteData spriteData = sprite.atlas.GetSprite (spriteName);

		if (spriteData == null) {
			if (!string.IsNullOrEmpty (defaultSprite)) {
				sprite.spriteName = defaultSprite;
				button.normalSprite = defaultSprite;
			}
		} else {
			sprite.spriteName = spriteName;
			button.normalSprite = spriteName;
		}
	}

	public void SetPressEvent (VoidDelegate pressEvent)
	{
		UIEventListener listener = UIEventListener.Get(button.gameObject);
		
		if (listener)
		{
			// Replaces any earlier onPress handler. GUI_MODE becomes true before the callback runs
			// and false again on release.
			listener.onPress = delegate(GameObject go, bool pressed) {

				if (pressed)
				{
					Constants.GUI_MODE = true;
					pressEvent.Invoke();
				}
				else
				{													
					Constants.GUI_MODE = false;
				}
			};
		}
	}

	public void SetClickEvent (VoidDelegate pressEvent)
	{
		UIEventListener listener = UIEventListener.Get(button.gameObject);
		
		if (listener)
		{
			// Replaces any earlier onClick handler.
			listener.onClick = delegate(GameObject go) {
				pressEvent.Invoke();
			};
		}
	}

	public void SetEnabled(bool enabled)
	{
		button.isEnabled = enabled;
	}
}
