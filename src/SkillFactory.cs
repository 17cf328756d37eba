/*
 * Keeps catalogues of party, active and IAP skill templates and hands out copies of them by name.
 * Init builds the three lists and must run before any Get method. Each Get method finds the single
 * template with the given name and returns a new instance of the same type with its fields copied,
 * resource lists included, so callers can change the copy without touching the catalogue. A failed
 * lookup, caught as an exception, is logged and returns null. A match whose type has no copy
 * branch also returns null.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class SkillFactory : Singleton<SkillFactory> {
	
	/// <summary>
	/// Passive skill templates; every entry built here is a SingleDPSSkill, the only type GetSkill
	/// copies.
	/// </summary>
	public List<PartySkill> skills;
	/// <summary>
	/// Active skill templates, one of each Active subtype that GetActiveSkill copies.
	/// </summary>
	public List<PlayerSkill> activeSkill;
	public List<IAPSkill> iapSkills;
	
	/// <summary>
	/// Each Init method replaces its list, so calling Init again discards earlier templates.
	/// </summary>
	public void Init() {
		InitPassiveSkills();
		InitActiveSkills();
		InitIAPSkills();
	}
	
	/// <summary>
	/// Unlike the active and IAP skills, passive descriptions are resolved to text through
	/// StringsFactory here rather than stored as a key.
	/// </summary>
	public void InitPassiveSkills() {
		skills = new List<PartySkill>();
		SingleDPSSkill skill = null;
		
		skill = new SingleDPSSkill();
		skill.name = "SKILL_EXCALIBUR";
		skill.description = Singleton<StringsFactory>.Instance.GetString("SKILL_EXCALIBUR_DESC");
		skill.requiredLevel = 5;
		skill.multiplier = 1.0f;
		skills.Add(skill);
		
		skill = new SingleDPSSkill();
		skill.name = "SKILL_TORMENTOR";
		skill.description = Singleton<StringsFactory>.Instance.GetString("SKILL_TORMENTOR_DESC");
		skill.requiredLevel = 5;
		skill.multiplier = 1.0f;
		skills.Add(skill);
		
		skill = new SingleDPSSkill();
		skill.name = "SKILL_RAVEN";
		skill.description = Singleton<StringsFactory>.Instance.GetString("SKILL_RAVEN_DESC");
		skill.requiredLevel = 5;
		skill.multiplier = 1.0f;
		skills.Add(skill);
	}
	
	public void InitActiveSkills() {
		activeSkill = new List<PlayerSkill>();
		ActiveDamageSkill skill1 = null;

		skill1 = new ActiveDamageSkill();
		skill1.name = "SKILL_FIREBALL";
		// Stores a string key built from the name, for example "SKILL_FIREBALL_DESC", rather than
		// localised text.
		skill1.description = skill1.name + "_DESC";
		skill1.spriteName = "fireball";
		skill1.effectName = "SkillVFXFireball";
		// Cooldowns fall into three tiers: 60 seconds for the damage skills, 120 for the buffs and
		// 180 for the regen, heal and empower skills.
		skill1.cooldownTime = 60.0f;
		activeSkill.Add(skill1);
		
		skill1 = new ActiveDamageSkill();
		skill1.name = "SKILL_STRIKE";
		skill1.description = skill1.name + "_DESC";
		skill1.spriteName = "strike";
		skill1.effectName = "SkillVFXStrike";
		skill1.cooldownTime = 60.0f;
		activeSkill.Add(skill1);
		
		skill1 = new ActiveDamageSkill();
		skill1.name = "SKILL_AX";
		skill1.description = skill1.name + "_DESC";
		// Shares the "strike" sprite with SKILL_STRIKE but uses its own effect.
		skill1.spriteName = "strike";
		skill1.effectName = "SkillVFXStrikeAx";
		skill1.cooldownTime = 60.0f;
		activeSkill.Add(skill1);
		
		ActiveMultiDamageSkill skill2 = null;
		
		skill2 = new ActiveMultiDamageSkill();
		skill2.name = "SKILL_THOUSANDARROW";
		skill2.description = skill2.name + "_DESC";
		skill2.spriteName = "thousand arrows";
		skill2.effectName = "GroundRingThousandArrows";
		skill2.cooldownTime = 60.0f;
		activeSkill.Add(skill2);
		
		ActiveDPSSkill skill3 = null;
		
		skill3 = new ActiveDPSSkill();
		skill3.name = "SKILL_MULTIPLY_DAMAGE";
		skill3.description = skill3.name + "_DESC";
		skill3.spriteName = "damage multiply";
		skill3.effectName = "BuffLoopMultiplyDamage";
		skill3.cooldownTime = 120.0f;
		activeSkill.Add(skill3);
		
		ActiveTapSkill skill4 = null;

		skill4 = new ActiveTapSkill();
		skill4.name = "SKILL_MULTIPLY_TAP";
		skill4.description = skill4.name + "_DESC";
		skill4.spriteName = "tap multiply";
		skill4.effectName = "BuffLoopMultiplyTap";
		skill4.cooldownTime = 120.0f;
		activeSkill.Add(skill4);
		
		ActiveTapperSkill skill5 = null;

		// No effectName is set for this skill, so the copy made by GetActiveSkill carries the
		// type's default.
		skill5 = new ActiveTapperSkill();
		skill5.name = "SKILL_AUTOTAP";
		skill5.description = skill5.name + "_DESC";
		skill5.spriteName = "Upgrade2";
		skill5.cooldownTime = 120.0f;
		activeSkill.Add(skill5);
		
		ActiveSideDamageSkill skill6 = null;

		skill6 = new ActiveSideDamageSkill();
		skill6.name = "SKILL_LASTING_BURN";
		skill6.description = skill6.name + "_DESC";
		skill6.spriteName = "lasting burn";
		skill6.effectName = "SkillVFXLastingBurn";
		skill6.cooldownTime = 120.0f;
		activeSkill.Add(skill6);
		
		ActiveRewardSkill skill7 = null;

		skill7 = new ActiveRewardSkill();
		skill7.name = "SKILL_MULTIPLY_REWARD";
		skill7.description = skill7.name + "_DESC";
		skill7.spriteName = "shard multiply";
		skill7.effectName = "BuffLoopMultiplyReward";
		// The resource names "Boost" and "Gold"; GetActiveSkill copies this list element by
		// element.
		skill7.resources = new List<string>();
		skill7.resources.Add("Boost");
		skill7.resources.Add("Gold");
		skill7.cooldownTime = 120.0f;
		activeSkill.Add(skill7);
		
		ActiveRegenSkill skill8 = null;

		skill8 = new ActiveRegenSkill();
		skill8.name = "SKILL_REGEN";
		skill8.description = skill8.name + "_DESC";
		skill8.spriteName = "heal-regen";
		skill8.effectName = "BuffLoopHeal";
		// Regen is the only template with a durationScale; both baseValue and durationScale are
		// copied by GetActiveSkill.
		skill8.baseValue = 0.75f;
		skill8.durationScale = 2.0f;
		skill8.cooldownTime = 180.0f;
		activeSkill.Add(skill8);
		
		ActiveHealSkill skill9 = null;

		skill9 = new ActiveHealSkill();
		skill9.name = "SKILL_HEAL";
		skill9.description = skill9.name + "_DESC";
		skill9.spriteName = "heal-regen";
		skill9.effectName = "GroundRingHeal";
		// Heal sets only baseValue, and its copy branch copies only that extra field.
		skill9.baseValue = 0.4f;
		skill9.cooldownTime = 180.0f;
		activeSkill.Add(skill9);
		
		ActiveEffectMultiplySkill skill10 = null;
		
		skill10 = new ActiveEffectMultiplySkill();
		skill10.name = "SKILL_EMPOWER";
		skill10.description = skill10.name + "_DESC";
		skill10.spriteName = "empower";
		skill10.effectName = "BuffLoopEmpower";
		skill10.cooldownTime = 180.0f;
		activeSkill.Add(skill10);
		
		ActiveCooldownSkill skill11 = null;
		
		skill11 = new ActiveCooldownSkill();
		skill11.name = "SKILL_REDUCE_COOLDOWN";
		skill11.description = skill11.name + "_DESC";
		skill11.spriteName = "Upgrade2";
		skill11.effectName = "GroundRingDefault";
		skill11.cooldownTime = 120.0f;
		activeSkill.Add(skill11);
	}
	
	/// <summary>
	/// Two reward skills each triple a single resource, and the weaken skill carries a deduction of
	/// 0.5; all three use levelNum 5.
	/// </summary>
	public void InitIAPSkills() {
		iapSkills = new List<IAPSkill>();

		IAPRewardsSkill iap01 = null;
		
		iap01 = new IAPRewardsSkill();
		iap01.name = "IAP_SKILL_3XBOOST";
		iap01.description = iap01.name + "_DESC";
		iap01.resources = new List<string>();
		iap01.resources.Add("Boost");
		iap01.levelNum = 5;
		iap01.multiplier = 3.0f;
		iapSkills.Add(iap01);
		
		IAPRewardsSkill iap02 = null;
		
		iap02 = new IAPRewardsSkill();
		iap02.name = "IAP_SKILL_3XGOLD";
		iap02.description = iap02.name + "_DESC";
		iap02.resources = new List<string>();
		iap02.resources.Add("Gold");
		iap02.levelNum = 5;
		iap02.multiplier = 3.0f;
		iapSkills.Add(iap02);
		
		IAPWeakenSkill iap03 = null;
		
		iap03 = new IAPWeakenSkill();
		iap03.name = "IAP_SKILL_MONSTER_DEDUCT";
		iap03.description = iap03.name + "_DESC";
		iap03.levelNum = 5;
		iap03.deduction = 0.50f;
		iapSkills.Add(iap03);
	}
	
	/// <summary>
	/// Single throws InvalidOperationException when no template, or more than one, has the name;
	/// the catch logs it and the method returns null.
	/// </summary>
	public PartySkill GetSkill(string name) {
		try {
			PartySkill skill = skills.Single(x => x.name == name);
			
			if (skill is SingleDPSSkill) {
				// Only SingleDPSSkill has a copy branch; a template of any other type falls
				// through to return null.
				SingleDPSSkill match = (SingleDPSSkill) skill;
				// create a copy of the SingleDPSSkill so that when the
				// referenced skill is changed, the skill list wont' change
				// by this resultant skill
				return new SingleDPSSkill(){
					name 			= match.name,
					description 	= match.description,
					requiredLevel 	= match.requiredLevel,
					multiplier 		= match.multiplier
				};
			}
		}
		catch (System.Exception e) {
			string error = string.Empty;
			
			// GetBaseException returns the innermost exception, which is the
			// InvalidOperationException itself here, so a name miss or a duplicate gets the extra
			// "not found" line.
			if (e.GetBaseException() is System.InvalidOperationException)
				error += "Party Skill with the name \"" + name + "\" not found.\n";

			error += "Exception caught in GetSkill function under SkillFactory class.\n" + e.ToString();
			Debug.LogError(error);
		}
		
		return null;
	}
	
	public PlayerSkill GetActiveSkill(string name) {
		try {
			// The first matching "is" test wins. A type deriving from one tested earlier would be
			// copied as that earlier type.
			PlayerSkill skill = activeSkill.Single(x => x.name == name);
			
			if (skill is ActiveDamageSkill) {
				ActiveDamageSkill match = (ActiveDamageSkill) skill;

				return new ActiveDamageSkill(){
					name 			= match.name,
					description 	= match.description,
					spriteName 		= match.spriteName,
					effectName		= match.effectName,
					cooldownTime 	= match.cooldownTime
				};
			}
			
			if (skill is ActiveMultiDamageSkill) {
				ActiveMultiDamageSkill match = (ActiveMultiDamageSkill) skill;
				
				return new ActiveMultiDamageSkill(){
					name 			= match.name,
					description 	= match.description,
					spriteName 		= match.spriteName,
					effectName		= match.effectName,
					cooldownTime 	= match.cooldownTime
				};
			}
			
			if (skill is ActiveDPSSkill) {
				ActiveDPSSkill match = (ActiveDPSSkill) skill;
				
				return new ActiveDPSSkill(){
					name 			= match.name,
					description 	= match.description,
					spriteName 		= match.spriteName,
					effectName		= match.effectName,
					cooldownTime 	= match.cooldownTime
				};
			}
			
			if (skill is ActiveTapSkill) {
				ActiveTapSkill match = (ActiveTapSkill) skill;
				
				return new ActiveTapSkill(){
					name 			= match.name,
					description 	= match.description,
					spriteName 		= match.spriteName,
					effectName		= match.effectName,
					cooldownTime 	= match.cooldownTime
				};
			}
			
			if (skill is ActiveTapperSkill) {
				ActiveTapperSkill match = (ActiveTapperSkill) skill;
				
				return new ActiveTapperSkill(){
					name 			= match.name,
					description 	= match.description,
					spriteName 		= match.spriteName,
					effectName		= match.effectName,
					cooldownTime 	= match.cooldownTime
				};
			}
			
			if (skill is ActiveSideDamageSkill) {
				ActiveSideDamageSkill match = (ActiveSideDamageSkill) skill;
				
				return new ActiveSideDamageSkill(){
					name 			= match.name,
					description 	= match.description,
					spriteName 		= match.spriteName,
					effectName		= match.effectName,
					cooldownTime 	= match.cooldownTime
				};
			}
			
			if (skill is ActiveRewardSkill) {
				ActiveRewardSkill match = (ActiveRewardSkill) skill;
				
				// The resources list is rebuilt rather than shared, so adding to the copy's list
				// leaves the template unchanged.
				ActiveRewardSkill _skill = new ActiveRewardSkill();
				_skill.name = match.name;
				_skill.description = match.description;
				_skill.spriteName = match.spriteName;
				_skill.effectName = match.effectName;
				_skill.resources = new List<string>();
				foreach (string resource in match.resources) {
					_skill.resources.Add(resource);
				}
				_skill.cooldownTime = match.cooldownTime;
				
				return _skill;
			}
			
			// Regen copies baseValue and durationScale in addition to the common fields.
			if (skill is ActiveRegenSkill) {
				ActiveRegenSkill match = (ActiveRegenSkill) skill;
				
				return new ActiveRegenSkill(){
					name 			= match.name,
					description 	= match.description,
					spriteName 		= match.spriteName,
					effectName		= match.effectName,
					baseValue 		= match.baseValue,
					durationScale	= match.durationScale,
					cooldownTime 	= match.cooldownTime
				};
			}
			
			if (skill is ActiveEffectMultiplySkill) {
				ActiveEffectMultiplySkill match = (ActiveEffectMultiplySkill) skill;
				
				return new ActiveEffectMultiplySkill(){
					name 			= match.name,
					description 	= match.description,
					spriteName 		= match.spriteName,
					effectName		= match.effectName,
					cooldownTime 	= match.cooldownTime
				};
			}
			
			if (skill is ActiveCooldownSkill) {
				ActiveCooldownSkill match = (ActiveCooldownSkill) skill;
				
				return new ActiveCooldownSkill(){
					name 			= match.name,
					description 	= match.description,
					spriteName 		= match.spriteName,
					effectName		= match.effectName,
					cooldownTime 	= match.cooldownTime
				};
			}
			
			// Heal is tested last; its copy includes baseValue.
			if (skill is ActiveHealSkill) {
				ActiveHealSkill match = (ActiveHealSkill) skill;
				
				return new ActiveHealSkill(){
					name 			= match.name,
					description 	= match.description,
					spriteName 		= match.spriteName,
					effectName		= match.effectName,
					baseValue 		= match.baseValue,
					cooldownTime 	= match.cooldownTime
				};
			}
		}
		catch (System.Exception e) {
			string error = string.Empty;
			
			if (e.GetBaseException() is System.InvalidOperationException)
				error += "Active Skill with the name \"" + name + "\" not found.\n";

			error += "Exception caught in GetActiveSkill function under SkillFactory class.\n" + e.ToString();
			Debug.LogError(error);
		}
		
		return null;
	}
	
	public IAPSkill GetIAPSkill(string name) {
		try {
			// Same lookup rules as GetSkill: a missing or duplicate name is logged and returns
			// null.
			IAPSkill skill = iapSkills.Single(x => x.name == name);
			
			if (skill is IAPRewardsSkill) {
				IAPRewardsSkill match = (IAPRewardsSkill) skill;
				
				// The resources list is copied element by element so the copy and the template do
				// not share it.
				IAPRewardsSkill _skill = new IAPRewardsSkill();
				_skill.name = match.name;
				_skill.description = match.description;
				_skill.levelNum = match.levelNum;
				_skill.resources = new List<string>();
				
				foreach (string resource in match.resources) {
					_skill.resources.Add(resource);
				}
				
				_skill.multiplier = match.multiplier;
				
				return _skill;
			}
			
			if (skill is IAPWeakenSkill) {
				IAPWeakenSkill match = (IAPWeakenSkill) skill;
				
				// IAPWeakenSkill carries deduction instead of resources and a multiplier.
				return new IAPWeakenSkill(){
					name		= match.name,
					description	= match.description,
					levelNum	= match.levelNum,
					deduction	= match.deduction
				};
			}
		}
		catch (System.Exception e) {
			string error = string.Empty;
			
			if (e.GetBaseException() is System.InvalidOperationException)
				error += "IAP Skill with the name \"" + name + "\" not found.\n";

			error += "Exception caught in GetIAPSkill function under SkillFactory class.\n" + e.ToString();
			Debug.LogError(error);
		}
		
		return null;
	}
	
	public IAPSkill GetRandomIAPSkill() {
		// The integer Random.Range excludes its maximum, so the index runs from 0 to Count-1. With
		// an empty list Range(0, 0) returns 0 and the indexer throws.
		int skillIndex = UnityEngine.Random.Range(0, iapSkills.Count);
		// Goes back through GetIAPSkill by name, so the caller gets a copy rather than the
		// template.
		return GetIAPSkill(iapSkills[skillIndex].name);
	}
}
