/*
 * Drives a monster's Spine skeleton in battle, much like the hero's but gated by `alive`. While
 * alive, the lifebar follows the collider every frame. A boss gets a wide, brightened bar under
 * its body; other monsters get a small bar above their head. Floating damage text and effects are
 * placed relative to the current collider. MarkAsInactive freezes and tints the skeleton, hides
 * the bar and clears boss status, while ResetPos marks the monster alive again and returns it to
 * its start position. AddAnimEvent and AnimEvent link the "attack" animation's Punch event to
 * attackRoutine, as on the hero.
 */
using System;
using UnityEngine;
using PathologicalGames;
using DG.Tweening;

using Spine;

public class MonsterSprite : MonoBehaviour
{
	public VoidDelegate attackRoutine;
	public tk2dSprite shadowSprite;

	[HideInInspector]
	public SkeletonAnimation spineAnim;
	[HideInInspector]
	public BoundingBoxFollower follower;
	[HideInInspector]
	public float attackDuration;
	[HideInInspector]
	public float attackTime;
	[HideInInspector]
	public string attackEffect;
	[HideInInspector]
	public bool alive;
	[HideInInspector]
	public int index;

	public CustomProgressBar lifebar;
	public UILabel nameLabel;

	public bool boss = false;

	Tweener tweener;
	UICamera uiCamera;
	/// <summary>
	/// Local position captured in Awake, which ResetPos restores.
	/// </summary>
	Vector3 startPos;

	void Awake()
	{
		startPos = transform.localPosition;

		spineAnim = GetComponent<SkeletonAnimation>();
		uiCamera = GameObject.FindObjectOfType<UICamera>();
		follower = GetComponent<BoundingBoxFollower>();
	}

	void Start()
	{
		UpdateLifebarPos();
	}

	void Update()
	{
		UpdateLifebarPos();
	}

	void OnEnable()
	{
		UpdateLifebarPos();
		// Resets the bar to full but leaves it hidden; UpdateLifebarPos shows it once the monster
		// is alive and has a collider.
		lifebar.SetValue(1f, "Damage");
		shadowSprite.color = Color.white;
		shadowSprite.transform.localPosition = new Vector3(0, -0.1f, 0);
	}

	void OnDisable()
	{
		NGUITools.SetActiveSelf(lifebar.gameObject, false);
	}

	public void RefreshCollider()
	{
		if (follower != null)
        {
			Destroy(follower);
        }

		follower = gameObject.AddComponent<BoundingBoxFollower>();
		follower.slotName = "CharBounds";
	}

	public void UpdateLifebarPos()
	{
		if (alive && follower != null && follower.CurrentCollider != null)
		{
			Bounds bounds = follower.CurrentCollider.bounds;

			var monsterTopPos = Vector3.zero;
			var barPosInWrongCamera = Vector3.zero;
			var pos = Vector3.zero;

			// A boss bar is anchored at bottom-centre, sized 200x6, placed 0.05 below and
			// brightened. Any other bar sits at top-centre, sized 50x6, 0.05 above. The size is
			// reapplied every frame.
			if (boss)
			{
				Vector3 monsterBottomPos = new Vector3((bounds.min.x + bounds.max.x) / 2, bounds.min.y, 0);
				barPosInWrongCamera = Camera.main.WorldToScreenPoint(monsterBottomPos);
				lifebar.GetComponent<UIWidget>().SetDimensions(200, 6);
				pos = new Vector3(0f, -0.05f, 0f);
				lifebar.Brighten(20f);
			}
			else
			{
				monsterTopPos = new Vector3((bounds.min.x + bounds.max.x) / 2, bounds.max.y, 0);
				barPosInWrongCamera = Camera.main.WorldToScreenPoint(monsterTopPos);
				lifebar.GetComponent<UIWidget>().SetDimensions(50, 6);
				pos = new Vector3(0f, 0.05f, 0f);
			}

			var barPosInRightCamera = uiCamera.cachedCamera.ScreenToWorldPoint(barPosInWrongCamera);
			barPosInRightCamera.z = 0;
			lifebar.transform.position = barPosInRightCamera + pos;

			NGUITools.SetActiveSelf(lifebar.gameObject, true);
        }
	}

	public void MarkAsInactive()
	{
		NGUITools.SetActive(lifebar.gameObject, false);
		spineAnim.Skeleton.SetColor(Color.blue);
		// A time scale of 0 freezes the animation, and clearing `alive` keeps UpdateLifebarPos
		// from showing the bar again.
		spineAnim.state.TimeScale = 0;

		ClearBossStatus();

		alive = false;
	}

	public void ClearBossStatus()
    {
		boss = false;
		nameLabel.text = string.Empty;
    }

	public void PromptText(string text, string source, bool crit = false)
	{
		var bound = follower.CurrentCollider.bounds;
		// Text normally starts at the left edge, at mid-height. Skill damage is shown at the
		// bottom-centre instead.
		var pos = new Vector3(bound.min.x, (bound.min.y + bound.max.y) / 2, 0);
		if (source == "SkillDamage")
		{
			pos = new Vector3((bound.min.x + bound.max.x) / 2, bound.min.y, 0);
		}

		Vector3 barPosInRightCamera = uiCamera.cachedCamera.ScreenToWorldPoint(Camera.main.WorldToScreenPoint(pos));
		barPosInRightCamera.z = 0;

		// The prompt is spawned under the UI camera's parent and given the UI-space position
		// computed above.
		var xform = Singleton<GameManager>.Instance.Spawn("UI", "TextPromptFader", uiCamera.transform.parent);
		xform.transform.localScale = new Vector3(1f, 1f , 1f);
		xform.transform.position = barPosInRightCamera;

		xform.GetComponent<TextPromptFader>().Init(text, source, crit);
	}

	public Transform AddBoundEffect(string prefabName)
	{
		var boundMin = follower.CurrentCollider.bounds.min;
		var boundMax = follower.CurrentCollider.bounds.max;
		// Picks a random point inside the collider's x and y extent, at its far z.
		var randX = UnityEngine.Random.Range(boundMin.x, boundMax.x);
		var randY = UnityEngine.Random.Range(boundMin.y, boundMax.y);
		var defaultZ = boundMax.z;
		return Singleton<GameManager>.Instance.Spawn("Effects", prefabName, new Vector3(randX, randY, defaultZ), Quaternion.identity);
	}

	public Transform AddCenterEffect(string prefabName)
	{
		var bound = follower.CurrentCollider.bounds;
		var center = bound.center;
		return Singleton<GameManager>.Instance.Spawn("Effects", prefabName, center, Quaternion.identity);
	}

	public Transform AddFrontEffect(string prefabName)
	{
		var bounds = follower.CurrentCollider.bounds;
		// A monster's front is its left edge (min x), the opposite side to the hero's.
		var center = new Vector3(bounds.min.x, bounds.center.y, bounds.center.z);

		return Singleton<GameManager>.Instance.Spawn("Effects", prefabName, center, Quaternion.identity);
	}

	public void ShakeSprite()
	{
		if (!alive) return;
		if (tweener != null) tweener.Kill(true);

		tweener = transform.DOShakePosition(0.5f, 1, 10, 90, false);
	}

	public void PunchSprite(Vector3 sourcePos, int distance = 5)
	{
		if (!alive) return;

		if (tweener != null) tweener.Kill(true);

		var attackerPos = transform.position;
		// Punches away from the source exactly as on the hero, but only while alive.
		var angleRadian = Mathf.PI + Mathf.Atan2(sourcePos.y - attackerPos.y, sourcePos.x - attackerPos.x);
		var cos = Mathf.Cos(angleRadian);
		var sin = Mathf.Sin(angleRadian);

		var punchTarget = new Vector3(cos, sin, attackerPos.z);
		tweener = transform.DOPunchPosition(punchTarget, 0.3f, 30, 4);
	}

	public void AddMinBoundEffect(string prefabName)
	{
		var boundMin = follower.CurrentCollider.bounds.min;
		Singleton<GameManager>.Instance.Spawn("Effects", prefabName, boundMin, Quaternion.identity);
	}

	public void RemoveAnimEvent()
	{
		spineAnim.state.Event -= this.AnimEvent;

		attackTime = 0;
		attackDuration = 0;
		attackEffect = null;
	}

	/// <summary>
	/// The same scan as on the hero, except that an Int of 1 adds the suffix "Enemy".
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
							attackEffect = evt.String.Trim() + "Enemy";
						else
							attackEffect = evt.String == null ? null : evt.String.Trim();
						attackTime = eventTimeline.Frames[i];
					}
				}
			}
		}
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

	public void ResetPos()
    {
		// Setting alive lets the next Update place and show the lifebar again.
		alive = true;
		transform.localPosition = startPos;
    }
}
