/*
 * Runs one enemy's timed attack on the party. Update counts down the timer, computes reduced
 * damage once it elapses and calls Execute, which hands AttackRoutine to the enemy's
 * MonsterSprite, or hooks it to the Spine Complete event when the sprite's attackTime is zero.
 * AttackRoutine picks a random party member, falling back to the player sprite when there is none,
 * and spawns a hit effect on that hero sprite. It passes PostEffectRoutine as the effect's
 * callback, and that routine punches the sprite and applies the stored damage. The damage, target
 * and heroSpriteIndex fields carry state between these steps, so they must run in that order.
 */
using UnityEngine;
using Spine;
using PathologicalGames;

public class EnemyAttackCommand : TimedCommand {
	
	public Enemy enemy;
	
	private float damage;
	private float duration;
	private GameManager gm;
	private PartyMember target;
	private SkeletonAnimation spineAnim;
	private float attackDuration;
	/// <summary>
	/// -1 means no hero sprite is chosen; AttackRoutine sets it and PostEffectRoutine puts it back
	/// to -1.
	/// </summary>
	private int heroSpriteIndex;
	
	public EnemyAttackCommand() {}
	
	/// <summary>
	/// Must run before Update, because Update and the routines use gm without a null check.
	/// </summary>
	public void Init(Enemy enemy, float duration) {
		gm = Singleton<GameManager>.Instance;
		this.enemy = enemy;
		this.duration = duration;
		heroSpriteIndex = -1;
		timer = new CountdownTimer(this.duration, false);
	}
	
	public override void Update() {
		if (timer != null) {
			// check if there's no current encounter or if the current encounter has been eliminated
			if (gm.currentEncounter == null || gm.currentEncounter.IsEliminated()) {
				// Dropping the timer ends the countdown; later Updates only reach the instant
				// branch.
				timer = null;
				return;
			}
			
			timer.Update();
			if (timer.HasElapsed()) {	
				if (gm.playerManager.hp == 0)
					return;
				
				if (spineAnim == null) {
					// The Spine animation is looked up once, from the monster sprite at
					// enemy.viewReference, and then reused.
					spineAnim = Singleton<GameManager>.Instance.viewManager.monsterView.monsters[enemy.viewReference].spineAnim;
				}
				
				damage = MathUtil.GetMonsterDamage(enemy);
				// Flat reduction with a floor of zero: with lessDamage 3, damage 10 becomes 7 and
				// damage 2 becomes 0.
				damage = (damage > MathUtil.lessDamage) ? damage - MathUtil.lessDamage: 0.0f;
				
				Execute();
				
				// Plays the attack at 1.4x speed on track 0 and queues a looping idle after a
				// delay of GetAttackDuration() seconds.
				spineAnim.state.SetAnimation(0, "attack", false).timeScale = 1.4f;
				spineAnim.state.AddAnimation(0, "idle", true, GetAttackDuration());
			}
		}
		
		else if (instant) {
			// The instant path has no timer, no animation and no lessDamage reduction.
			damage = MathUtil.GetMonsterDamage(enemy);
			Execute();
		}
	}
	
	public override void Execute() {
		if (enemy.dead)
			return;
		
		MonsterSprite monsterSprite = gm.viewManager.monsterView.monsters[enemy.viewReference];
		// The sprite keeps AttackRoutine as its callback for when the hit lands.
		monsterSprite.attackRoutine = AttackRoutine;
		
		// With attackTime 0, AttackRoutine runs on the next animation completion instead, through
		// DummyAttackRoutine.
		if (monsterSprite.attackTime == 0.0f)
			monsterSprite.spineAnim.state.Complete += DummyAttackRoutine;
	}
	
	/// <summary>
	/// Adapter that matches the Complete event's signature; its arguments are ignored.
	/// </summary>
	public void DummyAttackRoutine(AnimationState state, int trackIndex, int loopCount) {
		AttackRoutine();
	}
	
	public void AttackRoutine() {
		target = gm.partyManager.GetRandomMember();
		if (target != null)
			heroSpriteIndex = target.viewReference;
		
		MonsterSprite monsterSprite = gm.viewManager.monsterView.monsters[enemy.viewReference];
		HeroSprite heroSprite = null;
		
		// Unsubscribes the handler so it fires only once per Execute.
		if (monsterSprite.attackTime == 0.0f)
			monsterSprite.spineAnim.state.Complete -= DummyAttackRoutine;
		
		if (target == null) {
			heroSprite = gm.viewManager.partyView.playerSprite;
		}
		else {
			heroSprite = gm.viewManager.partyView.members[heroSpriteIndex];
		}
		
		// Uses the sprite's own effect only when it is set and exists in the "Effects" pool;
		// otherwise it uses "AttackVFX".
		string effectName = !string.IsNullOrEmpty(monsterSprite.attackEffect) && PoolManager.Pools["Effects"].prefabs.ContainsKey(monsterSprite.attackEffect)
					? monsterSprite.attackEffect : "AttackVFX";
		Transform effect = heroSprite.AddFrontEffect(effectName);
		
		Vector3 effectScale = effect.localScale;
		// Forces a negative x scale and positive y and z, so (2, -1, 1) becomes (-2, 1, 1). This
		// mirrors the party attack effect, which keeps x positive.
		effectScale = new Vector3(-Mathf.Abs(effectScale.x), Mathf.Abs(effectScale.y), Mathf.Abs(effectScale.z));
		effect.localScale = effectScale;
		
		AttackVfx vfx = effect.GetComponent<AttackVfx>();
		vfx.PlayAnim(PostEffectRoutine);
	}
	
	public void PostEffectRoutine() {
		// If the enemy died while the effect played, no damage is dealt.
		if (enemy.dead)
			return;
		
		if (target == null) {		//if none, damage player instead
			HeroSprite heroSprite = gm.viewManager.partyView.playerSprite;
			heroSprite.PunchSprite(gm.viewManager.monsterView.monsters[enemy.viewReference].transform.position, 5);
			
			Singleton<GameManager>.Instance.playerManager.ApplyDamage(damage);
		}
		else {
			HeroSprite heroSprite = gm.viewManager.partyView.members[heroSpriteIndex];
			heroSprite.PunchSprite(gm.viewManager.monsterView.monsters[enemy.viewReference].transform.position, 5);
			heroSpriteIndex = -1;
			
			// A target that has left the party placement is still punched but takes no damage.
			if (target.placement == HeroPlacement.PARTY)
				target.ApplyDamage(damage);
		}
		
	}
	
	/// <summary>
	/// Caches the sprite's attackDuration once it is positive. A view reference of -1 returns 0
	/// without caching, and a cached 0 is looked up again on the next call.
	/// </summary>
	public float GetAttackDuration() {
		if (attackDuration > 0.0f)
			return attackDuration;
		
		if (enemy.viewReference == -1)
			return 0.0f;
		
		spineAnim = Singleton<GameManager>.Instance.viewManager.monsterView.monsters[enemy.viewReference].spineAnim;
		attackDuration = Singleton<GameManager>.Instance.viewManager.monsterView.monsters[enemy.viewReference].attackDuration;
		
		return attackDuration;
	}
	
}
