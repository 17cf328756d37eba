/*
 * Drives a hero's Spine skeleton in battle. Every frame it keeps an NGUI lifebar, and an optional
 * death-countdown label, pinned just above the skeleton's bounding box. MarkAsInactive swaps in a
 * fixed skeleton asset loaded from Resources and saves the current skin name; MarkAsActive
 * restores that skin together with the asset named by origSpineAnim, so it relies on both values
 * having been set first. After either swap, AddAnimEvent reads the "attack" animation's "Punch"
 * event into attackTime, attackDuration and attackEffect, and subscribes AnimEvent so that the
 * Punch event runs attackRoutine. Short DOTween motions handle hits, shakes, boosts and the return
 * to the start position.
 */
using UnityEngine;
using System;
using PathologicalGames;
using DG.Tweening;

using Spine;

public class HeroSprite : MonoBehaviour
{
	public VoidDelegate attackRoutine;
	public CustomProgressBar lifebar;
	public tk2dSprite shadowSprite;

	public UILabel deathTimeLabel;
	public CountdownTimer deathTimer;

	[HideInInspector]
	public SkeletonAnimation spineAnim;
	[HideInInspector]
	public float attackTime;
	[HideInInspector]
	public string attackEffect;
	[HideInInspector]
	public float attackDuration;
	[HideInInspector]
	public UICamera uiCamera;
	[HideInInspector]
	public string origSpineAnim;
	[HideInInspector]
	public string origSkinName;
	[HideInInspector]
	public int index;

	/// <summary>
	/// The hit tween currently playing. PunchSprite, ShakeSprite and MarkAsInactive kill it with
	/// completion before starting anything new, so two position tweens never drive the transform at
	/// once.
	/// </summary>
	Tweener tweener;
	/// <summary>
	/// World position captured in Awake; Return flies the hero back to it.
	/// </summary>
	Vector3 startPos;
	/// <summary>
	/// Supplies the collider used for lifebar placement and effect positions; RefreshCollider
	/// replaces it.
	/// </summary>
	BoundingBoxFollower follower;

	void Awake()
	{
		spineAnim = GetComponent<SkeletonAnimation>();
		uiCamera = GameObject.FindObjectOfType<UICamera>();

		startPos = transform.position;
		follower = GetComponent<BoundingBoxFollower>();
		// The countdown label starts hidden and is shown only by MarkAsInactive.
		HideTime();
	}

	void Start()
	{
		UpdateLifebarPos();
	}

	void OnEnable()
	{
		UpdateLifebarPos();
		lifebar.SetValue(1f, "Damage");
		NGUITools.SetActiveSelf(lifebar.gameObject, true);
		shadowSprite.color = Color.white;
		shadowSprite.transform.localPosition = new Vector3(0, -0.1f, 0);
	}

	void OnDisable()
	{
		NGUITools.SetActiveSelf(lifebar.gameObject, false);
	}

	void Update()
	{
		// With no timer the label text is not updated, but its position still follows the bar.
		if (deathTimer != null)
		{
			UpdateTime();
		}
		UpdateLifebarPos();
	}

	public void ShowTime()
	{
		if (deathTimeLabel != null)
		{
			NGUITools.SetActiveSelf(deathTimeLabel.gameObject, true);
        }
    }

	public void HideTime()
	{
		if (deathTimeLabel != null)
        {
			NGUITools.SetActiveSelf(deathTimeLabel.gameObject, false);
        }
    }

	/// <summary>
	/// Formats the remaining seconds as [D:]HH:MM:SS, dropping leading parts while they are zero.
	/// For example, 65 s gives "01:05", 3725 s gives "01:02:05", and 90061 s gives "1:01:01:01".
	/// Once days appear, hours are printed even when they are zero.
	/// </summary>
	public void UpdateTime()
	{
		deathTimeLabel.text = string.Empty;

		TimeSpan time = TimeSpan.FromSeconds(deathTimer.GetRemainingTime());
		var message = string.Empty;

		if (time.Days > 0)
        {
			message += time.Days.ToString();
        }

		if (time.Hours > 0 || message.Length > 0)
		{
			if (message.Length > 0)
				message += ":";
			message += time.Hours.ToString("D2");
		}

		if (message.Length > 0)
			message += ":";
		message += time.Minutes.ToString("D2") + ":" + time.Seconds.ToString("D2");

		deathTimeLabel.text = message;
	}

	/// <summary>
	/// Adds a fresh follower on the "CharBounds" slot so the collider is rebuilt against whichever
	/// skeleton data is now loaded.
	/// </summary>
	public void RefreshCollider()
	{
		if (follower != null)
        {
			Destroy(follower);
        }

		follower = gameObject.AddComponent<BoundingBoxFollower>();
		follower.slotName = "CharBounds";
	}

	/// <summary>
	/// Takes the top-centre of the collider, projects it to the screen through the main camera, and
	/// maps it back into the UI camera's world space. With no collider the bar keeps its last
	/// position.
	/// </summary>
	public void UpdateLifebarPos()
	{
		if (follower != null && follower.CurrentCollider != null)
		{
			Bounds bounds = follower.CurrentCollider.bounds;
			Vector3 monsterTopPos = new Vector3((bounds.min.x + bounds.max.x) / 2, bounds.max.y, 0);
			
			Vector3 barPosInWrongCamera = Camera.main.WorldToScreenPoint(monsterTopPos);
			Vector3 barPosInRightCamera = uiCamera.cachedCamera.ScreenToWorldPoint(barPosInWrongCamera);
			barPosInRightCamera.z = 0;
			lifebar.transform.position = barPosInRightCamera + new Vector3(0, 0.05f, 0);

			if (deathTimeLabel != null)
            {
				deathTimeLabel.transform.position = lifebar.transform.position;
			}
		}
	}

	public void Return()
	{
		Vector3[] waypoints = new Vector3[2];
		// A two-point Catmull-Rom path, first arcing up and left by (-0.4, 0.6) and then landing
		// on startPos over 0.3 s. When it finishes, the animation speed is reset to normal.
		waypoints[0] = transform.position + new Vector3(-0.4f, 0.6f, 0f);
		waypoints[1] = startPos;
		transform.DOPath(waypoints, 0.3f, PathType.CatmullRom, PathMode.Sidescroller2D).SetEase(Ease.OutQuad).OnComplete(() => {
			spineAnim.state.TimeScale = 1f;
		});
	}

	public void MarkAsInactive()
	{
		if (tweener != null) tweener.Kill(true);

		// The data asset and skin are set before RefreshCollider and Reset so that the rebuilt
		// skeleton and collider both use the new asset. The skin name is saved before it is
		// overwritten.
		spineAnim.skeletonDataAsset = Resources.Load("SkeletonData/" + "WillowispSkeleton") as SkeletonDataAsset;
		origSkinName = spineAnim.initialSkinName;
		spineAnim.initialSkinName = "enemy";

		RefreshCollider();
		spineAnim.Reset();

		spineAnim.state.SetAnimation(0, "idle", true);

		// Reads attack data from the newly loaded skeleton, which must contain an "attack"
		// animation.
		AddAnimEvent();
		ShowTime();
	}

	public void MarkAsActive()
    {
        SkeletonDataAsset dataAsset = Resources.Load("SkeletonData/" + origSpineAnim) as SkeletonDataAsset;

        spineAnim.skeletonDataAsset = dataAsset;
		spineAnim.initialSkinName = origSkinName;

        RefreshCollider();
        spineAnim.Reset();

        AddAnimEvent();
		HideTime();

		// Battle mode shows the revived hero idling; otherwise it walks.
		if (GameManager.battleMode)
        {
            spineAnim.state.SetAnimation(0, "idle", true);
        }
        else
        {
            spineAnim.state.SetAnimation(0, "walk", true);
        }

		transform.localEulerAngles = Vector3.zero;
    }

	public void PunchSprite(Vector3 sourcePos, int distance = 5)
	{
		if (tweener != null) tweener.Kill(true);

		var attackerPos = transform.position;
		// Adding PI turns the direction toward the source around, so the punch pushes away from
		// it. A source directly to the right gives atan2 = 0, an angle of PI and a punch of (-1,
		// 0), which then plays for 0.3 s.
		var angleRadian = Mathf.PI + Mathf.Atan2(sourcePos.y - attackerPos.y, sourcePos.x - attackerPos.x);
		var cos = Mathf.Cos(angleRadian);
		var sin = Mathf.Sin(angleRadian);

		var punchTarget = new Vector3(cos, sin, attackerPos.z);
		tweener = transform.DOPunchPosition(punchTarget, 0.3f, 30, 4);
	}

	public Transform AddCenterEffect(string prefabName)
	{
		// Requires the follower to currently have a collider.
		var bound = follower.CurrentCollider.bounds;
		var center = bound.center;

		return Singleton<GameManager>.Instance.Spawn("Effects", prefabName, center, Quaternion.identity);
	}

	public Transform AddFrontEffect(string prefabName)
	{
		var bounds = follower.CurrentCollider.bounds;
		// The front is the collider's right edge, its max x.
		var center = new Vector3(bounds.max.x, bounds.center.y, bounds.center.z);

		return Singleton<GameManager>.Instance.Spawn("Effects", prefabName, center, Quaternion.identity);
	}

	public void RemoveAnimEvent()
	{
		spineAnim.state.Event -= this.AnimEvent;

		attackTime = 0f;
		attackDuration = 0f;
		attackEffect = null;
	}

	/// <summary>
	/// Scans every event timeline of "attack" for "Punch" events, and the last one found wins. If
	/// the event's Int is 1, its trimmed string gets the suffix "Player"; otherwise the trimmed
	/// string, or null, is used. attackTime is that event's frame time.
	/// </summary>
	public void AddAnimEvent()
	{
		spineAnim.state.Event += this.AnimEvent;

		var animation = spineAnim.Skeleton.Data.FindAnimation("attack");
		attackDuration = animation.Duration;

		foreach (var timeline in animation.timelines)
		{
			if (timeline is EventTimeline)
			{
				var eventTimeline = (EventTimeline)timeline;
				for (int i = 0; i < eventTimeline.Events.Length; ++i)
				{
					var evt = eventTimeline.Events[i];
					if (evt != null && evt.Data.Name == "Punch")
					{
						if (evt.Int == 1)
							attackEffect = evt.String.Trim() + "Player";
						else
							attackEffect = evt.String == null ? null : evt.String.Trim();
						attackTime = eventTimeline.Frames[i];
					}
				}
			}
		}
	}

	public void ShakeSprite()
	{
		if (tweener != null) tweener.Kill(true);

		tweener = transform.DOShakePosition(0.5f, 1, 10, 90, false);
	}

	public void AnimEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		if (e.Data.name == "Sound")
		{
			SFXManager.Instance.Play(e.String.Trim(), 1f);
		}
		else if (e.Data.name == "Punch")
        {
			if (attackRoutine != null)
			{
				attackRoutine();
			}
		}
	}

	public void AnimateBoost()
	{
		// add animation effect
		Transform boostAnimSpell = PoolManager.Pools["Effects"].Spawn("VFXBoost", transform);
		boostAnimSpell.localPosition = Vector3.zero;

		Color newCol = Color.white;

		// change color to blue
		spineAnim.Skeleton.SetColor(newCol);

		// newCol, captured by the closures, is the tweened value, and each OnUpdate pushes it to
		// the skeleton. The colour goes toward blue over 0.5 s, then a second tween started on
		// completion returns it to white over another 0.5 s.
		DOTween.To(
			() => newCol, c => newCol = c,
			new Color(0.45f, 0.45f, 1.0f, 1f),
			0.5f
		).SetEase(Ease.InQuad)
		.OnUpdate(() => {
			spineAnim.Skeleton.SetColor(newCol);
		})
		// change color to original
		.OnComplete(() => {
			DOTween.To(
				() => newCol, c => newCol = c,
				new Color(1.0f, 1.0f, 1.0f, 1f),
				0.5f
			).SetEase(Ease.InQuad)

			.OnUpdate(() => {
				spineAnim.Skeleton.SetColor(newCol);
			});
		}
		);
	}

	private void auu()
	{
		spineAnim.state.TimeScale = 1f;
	}
}
