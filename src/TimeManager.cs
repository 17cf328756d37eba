/*
 * Holds the game speed in timeCurr and copies it into Time.timeScale each frame, changing it
 * through DOTween tweens. timeLock makes ordinary SpeedChange calls return while a mission start
 * or an earlier speed tween is running; a forced call kills the running speed tween first.
 */
using UnityEngine;
using DG.Tweening;
using Spine;

public class TimeManager : Singleton<TimeManager>
{
	public float timeCurr
	{
		get;
		set;
	}

	public float timeGoal;
	public bool timeLock;
	
	/// <summary>
	/// Only the first leg of StartMission is stored here, so Reset can stop that leg; killed
	/// without completing, it never starts the second leg.
	/// </summary>
	public Tween timeTween;
	
	private GameManager gm;
	private HeroSprite playerSprite;
	
	
	void Awake()
	{
		timeCurr = 1f;
		timeLock = false;
		
		gm = Singleton<GameManager>.Instance;
		playerSprite = gm.viewManager.partyView.playerSprite;
	}
	
	
	void Update()
	{
		// Written every frame, so any Time.timeScale set elsewhere is overwritten on the next
		// frame.
		Time.timeScale = timeCurr;
	}
	
	
	public void SetTapEnabled(bool enabled)
	{
		NGUITools.SetActiveSelf(gm.viewManager.tapArea.gameObject, enabled);
	}
	
	
	/// <summary>
	/// Ramps timeCurr to 15 over halfTime and back to 1 over another halfTime, with tapping
	/// disabled until the return ends. The player animation starts at 0.1 speed and eases to 1 over
	/// halfTime*1.25, as the black overlay fades to clear.
	/// </summary>
	public void StartMission(float travelTime)
	{
		timeLock = true;
		SetTapEnabled(false);
		
		float halfTime = travelTime/2f;
		float playerTime = 0.1f;
		playerSprite.spineAnim.state.TimeScale = playerTime;
		
		timeTween = DOTween.To( () => timeCurr, t => timeCurr = t, 15f, halfTime)
			.SetEase(Ease.OutExpo)
			.OnComplete(() =>
		    {
				DOTween.To( () => timeCurr, t => timeCurr = t, 1f, halfTime)
					.SetEase(Ease.InQuint)
					.OnComplete(() =>
					{
						SetTapEnabled(true);
				    	timeLock = false;
					});
					
				DOTween.To( () => playerTime, p => playerTime = p, 1f, halfTime*1.25f)
					.SetEase(Ease.InExpo)
					.OnUpdate(() =>
					{
						playerSprite.spineAnim.state.TimeScale = playerTime;
					});
			});
		
		Color overCol = new Color(0f, 0f, 0f, 1f);
		
		DOTween.To( () => overCol, c => overCol = c, new Color(0f, 0f, 0f, 0f), halfTime*1.25f)
			.SetEase(Ease.OutQuad)
			.OnUpdate(() =>
			{
				Singleton<GameManager>.Instance.viewManager.overlay.color = overCol;
			});
	}
	
	
	public void SpeedChange(float speed, float duration = 1f, bool force=false)
	{
		if(timeLock && !force)
			return;

		// A killed change never completes, so the lock it took is released here.
		if(force && DOTween.Kill("SpeedChange") > 0)
		{
			timeLock = false;
		}
		
		// A zero duration applies the speed at once and leaves timeLock unchanged.
		if(duration == 0f)
		{
			timeCurr = speed;
		}
		else
		{
			timeLock = true;
			DOTween.To( () => timeCurr, t => timeCurr = t, speed, duration)
				.SetId("SpeedChange")
				.SetEase(Ease.OutQuint)
				.OnComplete(() =>
				{
					timeLock = false;
				});
		}
	}
	
	
	public void Reset()
	{
		if(timeTween != null)
		{
			timeTween.Kill(false);
			timeTween = null;
		}
		
		timeCurr = 1f;
		timeLock = false;
	}
}
