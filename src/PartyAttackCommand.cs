/*
 * Runs a party member's recurring attack on a random enemy. Init reuses the member's own
 * attackTimer, so a paused countdown carries over between commands. Update counts down, rolls a
 * crit, sets damage from the member's current DPS and calls Execute, which hands AttackRoutine to
 * the hero sprite or hooks it to the Spine Complete event when attackTime is zero. AttackRoutine
 * picks a random enemy of the current encounter and spawns a hit effect on its monster sprite.
 * PostEffectRoutine then shows the damage text, punches the sprite, adds to an achievement count
 * and passes the damage to enemyManager.AttackMonster.
 */
using UnityEngine;
using Spine;
using PathologicalGames;

public class PartyAttackCommand : TimedCommand {
	
	public PartyMember partyMember;
	
	private float damage;
	private float duration;
	private GameManager gm;
	private Enemy target;
	private SkeletonAnimation spineAnim;
	private float attackDuration;
	private float attackTime;
	private bool crit;
	
	public PartyAttackCommand() {}
	
	public void Init(PartyMember partyMember, float duration) {
		gm = Singleton<GameManager>.Instance;
		this.partyMember = partyMember;
		// Durations above 8 seconds are shortened by the speedReduction fraction, so 10 with 0.2
		// gives 8; durations of 8 or less stay unchanged.
		this.duration = (duration > 8.0f) ? duration * (1 - MathUtil.speedReduction) : duration;
		// Creates the member's timer if it has none; otherwise it resumes the one paused earlier.
		if (this.partyMember.attackTimer == null)
			this.partyMember.attackTimer = new CountdownTimer(this.duration, false);
		else
			this.partyMember.attackTimer.Resume();

		// timer and partyMember.attackTimer are the same object, so pausing or clearing one below
		// affects both.
		timer = this.partyMember.attackTimer;
	}
	
	public override void Update() {
		if (timer != null) {
			// check if there's no current encounter or if the current encounter has been eliminated
			if (gm.currentEncounter == null || gm.currentEncounter.IsEliminated()) {
				timer = null;
				// The timer is paused rather than discarded, so a later Init resumes it instead of
				// starting over.
				partyMember.attackTimer.Pause();
				return;
			}
			
			// check if hero is dead or reserved
			if (partyMember.dead || partyMember.placement != HeroPlacement.PARTY) {
				// A dead or reserved member loses the timer entirely, so the next Init creates a
				// fresh one.
				timer = null;
				partyMember.attackTimer = null;
				return;
			}
			
			timer.Update();
			if (timer.HasElapsed()) {
				if (gm.playerManager.hp == 0)
					return;
				
				spineAnim = Singleton<GameManager>.Instance.viewManager.partyView.members[partyMember.viewReference].spineAnim;
				
				// critChance is compared with a uniform roll from 0 to 1. A crit multiplies damage
				// by a random factor from 2 to 3, so DPS 100 with factor 2.5 deals 250.
				crit = Random.Range(0.0f, 1.0f) < partyMember.critChance;
				float multiplier = 1.0f;
				if (crit)
					multiplier = Random.Range(2.0f, 3.0f);
				
				damage = partyMember.GetCurrentDPS() * multiplier;
				
				Execute();
				
				spineAnim.state.SetAnimation(0, "attack", false).timeScale = 1.4f;
				// Attack animation at 1.4x speed, then a looping idle queued after
				// GetAttackDuration() seconds.
				spineAnim.state.AddAnimation(0, "idle", true, GetAttackDuration());
			}
		}
		
		else if (instant) {
			// The instant path does the same roll and damage with no timer or animation.
			crit = Random.Range(0.0f, 1.0f) < partyMember.critChance;
			float multiplier = 1.0f;
			if (crit)
				multiplier = Random.Range(2.0f, 3.0f);

			damage = partyMember.GetCurrentDPS() * multiplier;
			Execute();
		}
	}
	
	public override void Execute() {
		// stop if dead or reserved
		if (partyMember.dead || partyMember.placement != HeroPlacement.PARTY)
			return;

		HeroSprite heroSprite = gm.viewManager.partyView.members[partyMember.viewReference];
		// The hero sprite keeps AttackRoutine as its callback for when the hit lands.
		heroSprite.attackRoutine = AttackRoutine;
		
		// With attackTime 0, AttackRoutine waits for the next Spine completion, through
		// DummyAttackRoutine.
		if (heroSprite.attackTime == 0.0f)
			heroSprite.spineAnim.state.Complete += DummyAttackRoutine;
	}
	
	public void DummyAttackRoutine(AnimationState state, int trackIndex, int loopCount) {
		AttackRoutine();
	}
	
	public void AttackRoutine() {
		// The Complete handler is removed first, so an attack that finds no enemy does not stay
		// subscribed and run again on a later completion.
		HeroSprite heroSprite = gm.viewManager.partyView.members[partyMember.viewReference];
		if (heroSprite.attackTime == 0.0f)
			heroSprite.spineAnim.state.Complete -= DummyAttackRoutine;

		// Without an encounter or a living target, no effect is spawned and no damage is done.
		if (gm.currentEncounter == null)
			return;

		target = gm.currentEncounter.GetRandomEnemy();
		if (target == null)
			return;

		MonsterSprite monsterSprite = gm.viewManager.monsterView.monsters[target.viewReference];
		string effectName = !string.IsNullOrEmpty(heroSprite.attackEffect) && PoolManager.Pools["Effects"].prefabs.ContainsKey(heroSprite.attackEffect)
					? heroSprite.attackEffect : "AttackVFX";
		Transform effect = monsterSprite.AddFrontEffect(effectName);
		
		Vector3 effectScale = effect.localScale;
		// All scale axes are forced positive, so the effect is not mirrored, unlike the enemy
		// attack effect.
		effectScale = new Vector3(Mathf.Abs(effectScale.x), Mathf.Abs(effectScale.y), Mathf.Abs(effectScale.z));
		effect.localScale = effectScale;
		
		AttackVfx vfx = effect.GetComponent<AttackVfx>();
		vfx.PlayAnim(PostEffectRoutine);
	}
	
	public void PostEffectRoutine() {
		// Damage lands only if the member is still placed and alive and the target still has hp
		// when the effect finishes.
		if (partyMember.placement == HeroPlacement.PARTY && !partyMember.dead && target != null && target.hp > 0) {
			MonsterSprite monsterSprite = gm.viewManager.monsterView.monsters[target.viewReference];
			// The crit flag is passed so the damage text can be shown as a crit.
			monsterSprite.PromptText(MathUtil.GetNumericString(damage), "AttackDamage", crit);

			HeroSprite heroSprite = gm.viewManager.partyView.members[partyMember.viewReference];
			monsterSprite.PunchSprite(heroSprite.transform.position, 5);
			
			// The achievement counter grows by the damage dealt, not by one per hit.
			AchievementManager.Instance.AddCount("ACHIEVEMENT_ELITE_ARMY", damage);

			gm.enemyManager.AttackMonster(damage, target);
		}
		
	}
	
	/// <summary>
	/// Caches a positive attackDuration. A view reference of -1 returns 0 uncached, and a cached 0
	/// is looked up again.
	/// </summary>
	public float GetAttackDuration() {
		if (attackDuration > 0.0f)
			return attackDuration;
		
		if (partyMember.viewReference == -1)
			return 0.0f;
		
		attackDuration = Singleton<GameManager>.Instance.viewManager.partyView.members[partyMember.viewReference].attackDuration;
		
		return attackDuration;
	}
	
}
