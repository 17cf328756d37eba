/*
 * Static formulas for hero, enemy, skill, loot and artifact numbers, plus number-to-text
 * formatting. Hero stats are the base value scaled by PlayerBoost and PlayerLevel, while encounter
 * values are driven by mission tier, level and the static encounterLevelCoef. GetMonsterDamage
 * reads GameManager's current mission, so it needs a mission in progress. The static modifier
 * fields are shared global state; boostReduction and encounterLevelCoef feed boost cost and
 * encounter HP.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class MathUtil
{
	public static float addBoost;
	public static float addHp;
	public static float addRegen;
	/// <summary>
	/// Added to the encounter level in GetEncounterHp; a negative value is ignored at level 0 so
	/// the level never drops below 1.
	/// </summary>
	public static float encounterLevelCoef;
	public static float speedReduction;
	/// <summary>
	/// Subtracted flat from every boost cost after rounding.
	/// </summary>
	public static float boostReduction = 0;
	public static float bossHpReduction;
	public static float enemyHpReduction;
	public static float addTapDamage;
	public static float addDps;
	public static float lessDamage;

	public static float PlayerLevel(int level)
	{
		// Linear growth of 25% per level past 1, e.g. level 5 gives 1 + 4*0.25 = 2.
		if(level == 1) return 1.0f;

		return ((level-1) * 0.25f)+1;
	}

	public static float PlayerBoost(int level)
	{
		if(level == 1) return 1.0f;

		return ((level-1) * 0.5f)+1;
	}

	public static float GetHeroHP(PartyMember member)
	{
		return member.baseHp * PlayerBoost(member.boost) * PlayerLevel(member.level);		
	}
	
	public static float GetHeroDps(PartyMember member)
	{
		return member.baseDps * PlayerBoost(member.boost) * PlayerLevel(member.level);
	}

	public static float GetHeroTapDamage(PartyMember member)
	{
		return member.baseTapDamage * PlayerBoost(member.boost) * PlayerLevel(member.level);
	}

	public static float GetHeroBoostCost(PartyMember member)
	{
		// Quadratic in the next boost step, e.g. baseBoostExp 10 at boost 2 costs round(10*3^2) =
		// 90, minus boostReduction.
		return Mathf.Round(member.baseBoostExp * Mathf.Pow((member.boost+1), 2)) - boostReduction;
	}

	public static float GetHeroSummonCost(PartyMember member)
	{
		return member.baseBoostExp * 2;
	}

	public static float GetHeroLevelCost(PartyMember member)
	{
		// Doubles each level: level 1 costs 50, level 4 costs 2^3*50 = 400.
		return Mathf.Pow(2, (member.level-1)) * 50;
	}

	public static float GetHeroRaidPower(PartyMember member)
	{
		// DPS is divided by attackSpeed before weighting, so a slower attack interval lowers raid
		// power.
		return member.maxHp + (GetHeroDps(member)/member.attackSpeed * 12.5f) + (member.tapDamage * 65);
	}

	public static int GetEncounterGold(EnemyGroup group){
		return (int)(group.GetCollectiveMaxHp()/5000f);
	}

	public static float GetEncounterHp(Mission mission, float level)
	{
		float level1;
		// Example: level 3, tier 2, coef 0 gives 4^0.35 ≈ 1.62, times 2 times 22.5 ≈ 73.
		if(level == 0 && encounterLevelCoef < 0){
			level1 = level + 1;
		}
		else{
			level1 = level + 1 + encounterLevelCoef;
		}
		return 4.5f * (Mathf.Pow(level1, 0.35f) * mission.tier) * 5f;
	}

	public static float GetEncounterBoost(Enemy enemy){
		return (enemy.maxHp / 43f) + 1;
	}

	//THIS IS FOR ENEMY DMG
	public static float GetMonsterDamage(Enemy enemy){
		float percentage = UnityEngine.Random.Range(0.6f,0.8f);
		// Regular enemies hit for a random 60–80% of maxHp/2.75.
		float damage = percentage * (enemy.maxHp/2.75f);

		// On the mission's last enemy, damage is instead based on 75% of the encounter HP at the
		// mission's total level gain, then scaled by which boss multiplier the mission reports.
		if(GameManager.Instance.currentMission.IsLastEnemy()){
			float totalHp = GetEncounterHp(GameManager.Instance.currentMission, GameManager.Instance.currentMission.totalLevelGain);
			damage = percentage * ((totalHp * .75f)/(2.75f));
			var bossMultiplier = GameManager.Instance.currentMission.GetBossMultiplier();
			if(bossMultiplier == Mission.GetBossHpMultiplier(BossEncounter.MINI_BOSS)){
				damage = damage * .9f;
			}
			else if(bossMultiplier == Mission.GetBossHpMultiplier(BossEncounter.NORMAL)){
				damage = damage * 1.2f;
			}
			else if(bossMultiplier == Mission.GetBossHpMultiplier(BossEncounter.SUPER_BOSS)){
				damage = damage * 1.4f;
			}
		}
		return damage;
	}

	public static float GetMissionRaidPower(MissionData mission)
	{
		int encounterTotal = 0;
		// Raid power is 750 per encounter times tier, e.g. counts 3 and 2 at tier 2 give 5*750*2 =
		// 7500.
		for(int i=0; i<mission.encounterCounts.Count; i++)
		{
			encounterTotal += mission.encounterCounts[i];
		}
		return encounterTotal * 750f * mission.tier;
	}

	public static float GetSkillDamage(PartyMember member)
	{
		return member.dps * 7;
	}

	public static float GetSkillSplashDamage(PartyMember member)
	{
		return member.dps * 4;
	}

	public static float GetSkillMultiplier(PartyMember member)
	{
		// Example: level 10, boost 4 gives 1.5 + 10*0.1 - 1 = 1.5.
		return (1.5f + (member.level * (member.boost * 0.025f))) - 1;
	}
	
	public static float GetSkillDuration(PartyMember member)
	{
		return 15f + (member.boost * 0.05f);
	}

	public static float GetPeriodicSkillCount(PartyMember member)
	{
		return (2 * member.level) + (member.boost * 0.01f);
	}
	
	public static float GetPeriodicSkillDamage(PartyMember member)
	{
		return member.dps * 0.35f;
	}

	public static float GetRegenSkillVal(PartyMember member, float baseVal)
	{
		return member.maxHp * baseVal;
	}
	
	public static float GetEffectMultiplier(PartyMember member)
	{
		return 2.5f + (member.boost * 0.05f);
	}

	public static float GetSkillCooldownDeduct(PartyMember member)
	{
		// Only the boost-level product is added to 90, e.g. boost 4, level 10 gives 90 + 0.8*5 =
		// 94.
		return 90f + (member.boost * 0.2f) * (member.level * 0.5f);
	}

	public static string GetNumericString(float val)
	{
		float logVal = -1;
		float currentVal = val;
		// Counts the divisions by 10 needed to reach 1 or less, so exact powers of ten land one
		// band lower: 10 gives 0, 1000 gives 2.
		do
		{
			logVal += 1;
			currentVal = currentVal / 10f;
		} while(currentVal > 1f);
	
		//decimal value
		if(logVal < 1){
			return string.Format("{0:0.##}", val);
		}
		//nums
		else if(logVal < 2){
			return string.Format(GetNumericFormat(val, 3), val);
		}
		//10 Ts
		else if(logVal < 4){
			return string.Format(GetNumericFormat(val, 4), val);
		}
		//up to Trillion and Alphabets Needed
		else if(logVal < 12)
		{
			string alpha = string.Empty;
			// logVal 4–5 uses K, 6–8 M, 9–11 B; values with logVal 12 or more fall through to the
			// plain ToString below.
			if(logVal >= 9 && logVal <= 11)
			{
				alpha = "B";
			}
			else if(logVal >= 6 && logVal <= 8)
			{
				alpha = "M";
			}
			else if(logVal >= 4){
				alpha = "K";
			}
			
			// Integer division snaps the exponent down to a multiple of 3, e.g. 12345 has logVal
			// 4, pVal 3, pReduc 12.345, format "{0:00.##} K".
			float pVal = (int)(logVal)/3 * 3;
			float pReduc = val/Mathf.Pow(10, pVal);
			string format = GetNumericFormat(pReduc, 4);
			format = string.IsNullOrEmpty(alpha) ? format : format + " " + alpha;
			return string.Format(format, pReduc);
		}

		return val.ToString();
	}

	public static string GetNumericFormat(float value, int length)
	{
		// One "0" per digit of the integer part, then "#" up to length total places; e.g. value
		// 50, length 3 yields "{0:00.#}", and 1000 with length 4 yields "{0:0000}" with no
		// decimals.
		int wholeLen = (int)value;
		string format = string.Empty;
		for(int i=0; i<wholeLen.ToString().Length; i++){
			format += "0";
		}
		if(format.Length < length){
			format += ".";
			for(int i=wholeLen.ToString().Length; i<length; i++ ){
				format += "#";
			}
		}
		format = "{0:" + format + "}";
		return format;
	}
	public static float GetOfflineExp(float encounterHp, PartyManager pm, float timeElapsed){
		if(encounterHp == 0){
			return 0;
		}
		List<PartyMember> pl = pm.members;
		// Elapsed time is capped at 14400.
		timeElapsed = (timeElapsed <= 14400 ? timeElapsed : 14400);
		float expEarned;
		float monsterExp = (encounterHp / 20) + 0.35f;
		float totalDPS = 0;
		// Uses unboosted baseDps times whole attack cycles; e.g. baseDps 10, attackSpeed 2, time
		// 100 gives 500.
		foreach(PartyMember p in pl){
			totalDPS += (p.baseDps * Mathf.Floor(timeElapsed/p.attackSpeed));
		}
		// Example: 500 damage against encounterHp 100 gives 5 kills, monsterExp 5.35, so
		// 0.1*5.35*5 ≈ 2.68 exp.
		float killCount = Mathf.Floor(totalDPS/encounterHp);
		expEarned = (0.1f) * (monsterExp * killCount);
		Debug.Log("Time: " + timeElapsed + " EXP: " + expEarned + " Monster Exp: " + monsterExp + " Kill count: " + killCount + " DPS: " + totalDPS);
		return expEarned;
	}

	public static float GetPlayerExpReq(int level){
		return (level + 1) * 100f;
	}
		
	public static float GetPlayerHp(int level){		
		return 75 + (level * 5);
	}

	public static float GetPlayerEnergy(int level){
		return 50 + (level * 2);
	}

	public static float GetPlayerTap(int level){
		return 1 + (level * 0.25f);
	}

	public static float GetLootChance(int count, bool isBoss, BossEncounter bossType = BossEncounter.NORMAL)
	{
		float baseChance = 0f;
		
		if(isBoss)
		{
			// A boss type not listed here leaves the chance at 0.
			if(bossType == BossEncounter.MINI_BOSS)
			{
				baseChance = 0.15f;
			}
			else if(bossType == BossEncounter.NORMAL)
			{
				baseChance = 0.5f;
			}
			else if(bossType == BossEncounter.SUPER_BOSS)
			{
				baseChance = 1.0f;
			}
		}
		else
		{
			baseChance = 0.01f;
		}
			
		// Each count adds 10%, e.g. a normal boss with count 5 gives 0.5*1.5 = 0.75.
		return baseChance * ((count*0.1f)+1f);
	}

	public static int GetArtifactCost(Artifact artifact)
	{
		// Level 0 rolls a fresh cost scaled by tier, encounter and a ±25% random factor; later
		// levels double the stored cost.
		if(artifact.level == 0)
		{
			return Mathf.RoundToInt(artifact.cost * artifact.tier * ((artifact.encounter*0.01f)+1) * UnityEngine.Random.Range(0.75f,1.25f)); 
		}
		return Mathf.RoundToInt(artifact.cost * 2);
	}
	
	public static float GetArtifactScaledValue(Artifact artifact, float baseEffect)
	{
		if(artifact.level == 0)
		{
			// Same random scaling as the cost at level 0; later levels multiply the given effect
			// by 1.5.
			return baseEffect * artifact.tier * ((artifact.encounter*0.01f)+1) * UnityEngine.Random.Range(0.75f,1.25f);
		}
		return baseEffect * 1.5f;
	}

	/// <summary>
	/// Calculate the number of pixels that one world unit should correspond to
	/// </summary>
	public static float GetPixelSize(Camera targetCamera, float worldUnits)
	{
		// Orthographic size is half the view height in world units, so this is pixels per world
		// unit.
		float yVal = Screen.height/2f / targetCamera.orthographicSize;
		return yVal * worldUnits;
	}
}
