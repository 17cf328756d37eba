using UnityEngine;

/// <summary>
/// Pooled Spine effect: PlayAnim plays it once, calls back at its Punch event (the hit) and
/// despawns it when the animation completes.
/// </summary>
public class AttackVfx : MonoBehaviour
{
	private SkeletonAnimation spineAnim;
	private VoidDelegate onHit;

	void Awake()
	{
		spineAnim = GetComponent<SkeletonAnimation>();
		spineAnim.state.Event += delegate(Spine.AnimationState state, int trackIndex, Spine.Event e)
		{
			// The callback is cleared first, so it runs once per play.
			if(e.Data.name == "Punch" && onHit != null)
			{
				VoidDelegate hit = onHit;
				onHit = null;
				Hit(hit);
			}
		};
		spineAnim.state.Complete += delegate(Spine.AnimationState state, int trackIndex, int loopCount)
		{
			Singleton<GameManager>.Instance.Despawn("Effects", transform);
		};
	}

	public void PlayAnim(VoidDelegate onHit)
	{
		this.onHit = onHit;
		spineAnim.state.SetAnimation(0, "animation", false);
	}

	protected virtual void Hit(VoidDelegate onHit)
	{
		onHit();
	}
}
