/*
 * A skill icon button with a name label and two fill sprites, one for the skill and one for
 * cooldown, each set directly from a fill amount.
 */
using UnityEngine;

public class SkillButton : IconButton
{
    public UILabel skillLabel;
    public UISprite skillHighlight;
    public UISprite cooldownHighlight;

	public override void SetSprite(string spriteName, string defaultSprite = null)
    {
        UISpriteData data = sprite.atlas.GetSprite(spriteName);

        // An unknown sprite name falls back to defaultSprite. With no usable fallback, the current
        // sprite stays.
        if (data == null)
        {
            if (!string.IsNullOrEmpty(defaultSprite))
                sprite.spriteName = defaultSprite;
        }
        else
        {
            sprite.spriteName = spriteName;
        }
    }

    public void SetSkillFill(float fill)
    {
        skillHighlight.fillAmount = fill;
    }

    public void SetCooldownFill(float fill)
    {
        cooldownHighlight.fillAmount = fill;
    }

    public void SetSkillName(string name)
    {
        skillLabel.text = name;
    }
}
