/*
 * Shows a pulsing message, runs a callback when the pulse finishes or the panel is killed early,
 * then removes itself.
 */
using UnityEngine;
using DG;
using DG.Tweening;

public class LoadingPanel : MonoBehaviour
{

	public UIWidget windowBG;
	public UILabel label;
	public Tween tween;
	public VoidDelegate postRoutine;
	void Start ()
	{
		if(GameManager.Instance.lansdscape)
		{
			GameManager.Instance.viewManager.EmptyRightPane();
			GameManager.Instance.viewManager.PlaceRight(windowBG.transform);
		}
	}

	public void Init(string text, VoidDelegate postRoutine, float duration)
	{
		label.text = text;
		this.postRoutine = postRoutine;

		// Each loop is one 0.5 s half-pulse, so a duration of 3 gives 6 loops; -1 loops forever,
		// leaving Kill as the only way to end it.
		int loop = duration == -1 ? -1 : (int)(duration/0.5f);

		tween = DOTween.To(() => label.color, c => label.color = c, Color.clear, 0.5f).SetEase(Ease.Linear).SetLoops(loop, LoopType.Yoyo).SetUpdate(UpdateType.Normal, true).OnComplete(()=>{
			if(this.postRoutine != null)
			{
				this.postRoutine();
			}
			GameManager.Instance.viewManager.RemovePanel(gameObject);
		});
	}

	public void Kill()
	{
		// Kill drops the tween without OnComplete, so postRoutine runs here instead.
		tween.Kill();

		if(postRoutine != null)
		{
			postRoutine();
		}
		GameManager.Instance.viewManager.EmptyRightPane();
		GameManager.Instance.viewManager.RemovePanel(gameObject);
	}
}
