// Stand-in for NGUI's UIButton (outside library, not served by any registry): holds its sprite name; a
// disabled button shows its disabled colour (NGUI also turns its collider off, so it gets no taps).
public class UIButton : UIButtonColor
{
	public string normalSprite;

	public bool isEnabled
	{
		get { return state != State.Disabled; }
		set { SetState(value ? State.Normal : State.Disabled, true); }
	}
}
