/*
 * Runs missions end to end through the map pins and battle panels, moving the in-game clock with
 * Play.MoveClock for cooldowns, countdowns and tap spacing. NewGameWithParty builds heroes with
 * PartyFactory, puts each on the bench and moves it into the party; most tests then start M1 and
 * wait for InBattle before acting. WipeOut fells every party member, leaves the player 1 hp and
 * waits for the resurrect panel, which the resurrect tests need. Checks read both the screen and
 * the managers: energy, gold, exp, loots, mission counters and the active blessing.
 */
using System;
using System.Linq;
using System.Reflection;
using StandIn;
using UnityEngine;
using Xunit;

/// <summary>Missions, battle and blessings.</summary>
public class MissionTests
{
	static PlayerManager Player { get { return Play.Game.playerManager; } }
	static PartyManager Party { get { return Play.Game.partyManager; } }

	/// <summary>A new game whose party holds these heroes, made by the game's own factory.</summary>
	static PartyMember[] NewGameWithParty(params string[] names)
	{
		Play.NewGame();
		foreach(var name in names)
		{
			Party.AddMemberToBench(PartyFactory.Instance.GetPartyMember(name));
			// AddMember takes a bench index; the hero just added is the last, at Count - 1.
			Party.AddMember(Party.memberBench.Count - 1);
		}
		// ToArray gives a copy, so the heroes can still be checked after a mission empties the
		// party.
		return Party.members.ToArray();
	}

	/// <summary>A tap after the tap area's 0.075 s cooldown has passed.</summary>
	static void TapBattle(string name)
	{
		// Moving the clock 0.1 s clears the 0.075 s cooldown; the 0.05 s frame lets the game see
		// the new time before the tap.
		Play.MoveClock(0.1);
		Play.Wait(0.05f);
		Play.Tap(name);
	}

	static void StartM1()
	{
		Play.Tap("Pin M1");
		Play.Tap("startButton");
	}

	static bool InBattle() { return GameManager.battleMode && Play.Game.viewManager.tapArea.gameObject.activeInHierarchy; }

	static void WipeOut()
	{
		// Each member takes damage equal to its max hp; the player takes all but 1 hp.
		foreach(var m in Party.members)
			m.ApplyDamage(m.maxHp);
		Player.ApplyDamage(Player.hp - 1);
		// Waits up to 20 s for the resurrect panel's give-up button and fails the test if it never
		// shows.
		Assert.True(Play.WaitFor(() => Play.Screen.Contains("ResurrectPanel(Clone)/giveUpButton"), 20));
		Play.Wait(1); // hits already on their way land while the player is down
	}

	[Fact]
	public void MissionFromPinThroughStagesToRewardsLevelUpAndNextMission()
	{
		var party = NewGameWithParty("Elder Novisse", "Great Wadjet", "Steropes");
		// These 150 exp plus M1's 100 reward exp lead to the "1 → 2" level-up shown after the
		// rewards.
		Player.AddExp(150);
		Assert.DoesNotContain("Boss Battle", Play.Screen);
		// M2 is still locked, so its pin opens no MissionsPanel; after M1 the same tap shows M2's
		// panel.
		Play.Tap("Pin M2");
		Assert.DoesNotContain("MissionsPanel", Play.Screen);
		StartM1();
		// Starting M1 spends energy, leaving 45.
		Assert.Equal(45, Player.GetResourceCount("Energy"));
		Assert.Equal("M1", Play.Game.currentMission.id);
		Party.lootMissCount = 1000;
		Assert.True(Play.WaitFor(() => Party.loots.Count == 1, 60));
		Assert.True(Play.WaitFor(() => Play.Game.currentMission.overallCounter == 2, 20));
		// The party marker's x at the second encounter is kept to check, a second after the boss
		// warning, that the marker has moved right.
		var marker = Play.Game.viewManager.locationBar.partyMarker.transform;
		float x = marker.position.x;
		Assert.True(Play.WaitFor(() => Play.Game.currentMission.overallCounter == 4, 60));
		Assert.Contains("warningPane/label: Boss Battle", Play.Screen);
		Play.Wait(1);
		Assert.True(marker.position.x > x);
		// M1 completes on stage 2; 3 s later the rewards list 100 exp and 50 gold, each hero has
		// 100 exp, and the loot has moved into the player's items as equipment.
		Assert.True(Play.WaitFor(() => Play.Game.currentMission.IsComplete(), 200));
		Assert.Equal(2, Play.Game.currentMission.currentStage);
		Play.Wait(3);
		var screen = Play.Screen;
		Assert.Contains("titleLabel: Mission Complete", screen);
		Assert.Contains("100x Exp", screen);
		Assert.Contains("50x Gold", screen);
		Assert.Contains("heroes2/nameValue: Steropes", screen);
		Assert.Equal(50, Player.GetResourceCount("Gold"));
		Assert.All(party, m => Assert.Equal(100, m.levelExp));
		Assert.Empty(Party.loots);
		Assert.Contains(Player.items, i => i.id.StartsWith("EQUIP_"));
		Play.Tap("confirmButton");
		Assert.Contains("levelValue: 1 → 2", Play.Screen);
		Play.Tap("confirmButton");
		// Confirming the level-up ends the mission and empties the party.
		Assert.Null(Play.Game.currentMission);
		Assert.Empty(Party.members);
		Play.Tap("Pin M2");
		Assert.Contains("missionPanel/nameLabel: M2", Play.Screen);
		Play.NoErrors();
	}

	[Fact]
	public void HeroesHitOnTheirTimersTapsHitMonstersKillsGiveBoostTapsInTravelHeal()
	{
		var hero = NewGameWithParty("Spring Sentry")[0];
		StartM1();
		Assert.True(Play.WaitFor(InBattle, 40));
		hero.Heal(hero.maxHp, false);
		var encounter = Play.Game.currentEncounter;
		float start = encounter.enemies.Sum(e => e.hp);
		Play.Wait(6);
		// One hit every 2 s, the first 2 s after the battle began.
		int hits = (int)Math.Round((start - encounter.enemies.Sum(e => e.hp)) / hero.dps);
		Assert.InRange(hits, 2, 3);
		Assert.True(hero.hp < hero.maxHp);

		var target = encounter.enemies.First(e => e.hp > 0);
		// The party holds only this hero, so a tap's damage is the player's plus this hero's tap
		// damage.
		float hp = target.hp, tap = Player.TapDamage + hero.tapDamage;
		TapBattle("monsterView/monsters" + target.viewReference);
		Play.Wait(0.6f);
		// A tap deals the player's and the party's tap damage, a critical one 2 to 3 times that; a hero hit may join in.
		float dealt = hp - target.hp;
		// Allows 1e-3 slack: at least one plain tap, at most a triple critical plus one hero hit,
		// unless the target died.
		Assert.True(target.hp == 0 || (dealt >= tap - 1e-3f && dealt <= 3 * tap + hero.dps + 1e-3f), "tap dealt " + dealt);

		// Up to 40 spaced taps, each on the first living monster; the loop stops once the
		// encounter is eliminated.
		for(int i = 0; i < 40 && !encounter.IsEliminated(); i++)
			TapBattle("monsterView/monsters" + encounter.enemies.First(e => e.hp > 0).viewReference);
		Assert.True(Play.WaitFor(() => Play.Game.currentMission.overallCounter == 2, 10));
		// Clearing the encounter adds each enemy's boostExp to the player's; lootMissCount becomes
		// 1 only when the encounter had no loot.
		Assert.Equal(encounter.enemies.Sum(e => e.boostExp), Player.boostExp, 3);
		Assert.Equal(encounter.hasLoot ? 0 : 1, Party.lootMissCount);

		// Back in travel, a tap on the tap area heals the wounded hero by that same tap amount.
		hero.Heal(hero.maxHp, false);
		hero.ApplyDamage(5);
		float wounded = hero.hp;
		TapBattle("tapArea");
		Play.Wait(0.5f);
		Assert.Equal(wounded + tap, hero.hp, 3);
		Play.NoErrors();
	}

	[Fact]
	public void StartRefusedOnShortEnergyAndCooldownResurrectRefusedWithoutGoldGiveUpEndsMission()
	{
		Play.NewGame();
		// Spending 46 energy leaves too little to start M1, so the start is refused and the
		// mission panel stays open for closeButton.
		Player.UseResource("Energy", 46);
		StartM1();
		Assert.Null(Play.Game.currentMission);
		Player.AddResource("Energy", 46);
		Play.Tap("closeButton");
		StartM1();
		Assert.NotNull(Play.Game.currentMission);
		Assert.True(Play.WaitFor(InBattle, 40));

		WipeOut();
		Assert.Contains("goldLabel: Pay 1 gold to resurrect the party?", Play.Screen);
		// With no gold the resurrect button does nothing and the player stays at 0 hp.
		Play.Tap("resurrectButton");
		Assert.Equal(0, Player.hp);
		// Giving up shows the Loots panel; confirming it ends the mission and restores the player
		// to max hp.
		Play.Tap("giveUpButton");
		Assert.Contains("titleLabel: Loots", Play.Screen);
		Play.Tap("confirmButton");
		Assert.Null(Play.Game.currentMission);
		Assert.Equal(Player.maxHp, Player.hp);

		// Right after a give-up M1 is on cooldown; moving the clock 361 s passes it.
		StartM1();
		Assert.Null(Play.Game.currentMission);
		Play.MoveClock(361);
		Play.Wait(0.1f);
		Play.Tap("closeButton");
		StartM1();
		Assert.NotNull(Play.Game.currentMission);
		Play.NoErrors();
	}

	[Fact]
	public void ResurrectPaysGoldAndRevivesTheCountdownEndsTheMission()
	{
		var hero = NewGameWithParty("Hopping Crow")[0];
		Player.AddResource("Gold", 10);
		StartM1();
		Assert.True(Play.WaitFor(InBattle, 40));
		WipeOut();
		// Resurrecting costs 1 of the 10 gold, revives the hero at full hp and the player at a
		// quarter of max hp, and the battle goes on.
		Play.Tap("resurrectButton");
		Assert.Equal(9, Player.GetResourceCount("Gold"));
		Assert.False(hero.dead);
		Assert.Equal(hero.maxHp, hero.hp);
		Assert.Equal(Player.maxHp * 0.25f, Player.hp);
		Assert.DoesNotContain("ResurrectPanel", Play.Screen);
		Assert.True(GameManager.battleMode);

		WipeOut();
		// Left alone, the resurrect countdown runs out within 16 s, closing the panel and ending
		// the battle with the Loots panel.
		Play.MoveClock(16);
		Play.Wait(0.1f);
		Assert.DoesNotContain("ResurrectPanel", Play.Screen);
		Assert.Contains("titleLabel: Loots", Play.Screen);
		Assert.False(GameManager.battleMode);
		Play.NoErrors();
	}

	[Fact]
	public void PrayingCostsTwentyGoldAndBlessesFiveEncounters()
	{
		NewGameWithParty("Elder Novisse", "Great Wadjet", "Steropes");
		Play.Tap("blessingButton");
		// Praying with no gold shows the message and gives no blessing.
		Play.Tap("prayButton");
		Assert.Contains("messageLabel: Not enough gold.", Play.Screen);
		Assert.Null(Player.iapSkill);

		Player.AddResource("Gold", 25);
		StartM1();
		Assert.True(Play.WaitFor(InBattle, 40));
		Play.Tap("blessingButton");
		// Praying costs 20 of the 25 gold and shows the blessing's name with 5 uses; a second pray
		// while one is active is refused and keeps 5 gold.
		Play.Tap("prayButton");
		var blessing = Player.iapSkill;
		Assert.NotNull(blessing);
		Assert.Equal(5, Player.GetResourceCount("Gold"));
		Assert.Contains("iapSkillLabel: " + StringsFactory.Instance.GetString(blessing.name + "_NAME") + " (5)", Play.Screen);
		Play.Tap("prayButton");
		Assert.Equal(5, Player.GetResourceCount("Gold"));

		// Each blessing adds 3 to its resource's multiplier, or halves the monsters' hp.
		Func<float> effect = () =>
		{
			if(blessing is IAPWeakenSkill)
				return Play.Game.currentMission.hpDeduction;
			var resource = ((IAPRewardsSkill)blessing).resources[0];
			// Boost exp is read with boostExp and added with AddBoost rather than through the
			// resource store.
			float had = resource == "Boost" ? Player.boostExp : Player.GetResourceCount(resource);
			if(resource == "Boost")
				Player.AddBoost(1);
			else
				Player.AddResource(resource, 1);
			return (resource == "Boost" ? Player.boostExp : Player.GetResourceCount(resource)) - had;
		};
		// While blessed, adding 1 gives 4 (1 plus the blessing's 3), or the deduction reads 0.5.
		Assert.Equal(blessing is IAPWeakenSkill ? 0.5f : 4f, effect());
		// Each cleared encounter uses up one; the last one takes the blessing back.
		Assert.True(Play.WaitFor(() => Play.Game.currentMission.overallCounter == 2, 30));
		Assert.Equal(4, blessing.levelNum);
		Assert.Contains("iapSkillLabel: " + StringsFactory.Instance.GetString(blessing.name + "_NAME") + " (4)", Play.Screen);
		// Setting levelNum to 1 jumps to the last use, so the next cleared encounter removes the
		// blessing and its label, and the effect drops to 1, or 0 for Weakness.
		blessing.levelNum = 1;
		Assert.True(Play.WaitFor(() => Play.Game.currentMission.overallCounter == 3, 30));
		Assert.Null(Player.iapSkill);
		Assert.Equal(blessing is IAPWeakenSkill ? 0f : 1f, effect());
		Assert.DoesNotContain("iapSkillLabel", Play.Screen);
		Play.NoErrors();
	}

	[Fact]
	public void WeaknessPrayedOnTheMapWeakensEachMissionItLastsIntoAndEndsAtNoDeduction()
	{
		NewGameWithParty("Elder Novisse", "Great Wadjet", "Steropes");
		// With every other blessing removed from the factory, praying can only give Weakness.
		SkillFactory.Instance.iapSkills.RemoveAll(s => !(s is IAPWeakenSkill));
		Player.AddResource("Gold", 20);
		Play.Tap("blessingButton");
		Play.Tap("prayButton");
		StartM1();
		Assert.True(Play.WaitFor(InBattle, 40));
		// Each monster starts at exactly half its max hp.
		Assert.All(Play.Game.currentEncounter.enemies, e => Assert.Equal(e.maxHp / 2, e.hp));

		// M1's four encounters use three; the last two are used up in M2.
		Assert.True(Play.WaitFor(() => Play.Game.currentMission.IsComplete(), 200));
		Play.Wait(3);
		Play.Tap("confirmButton");
		// The mission left the party empty, so bench hero 0 is put back before M2.
		Party.AddMember(0);
		// A Weakness of a quarter takes a quarter of the hp.
		((IAPWeakenSkill)Player.iapSkill).deduction = 0.25f;
		Play.Tap("Pin M2");
		Play.Tap("startButton");
		Assert.True(Play.WaitFor(InBattle, 40));
		Assert.All(Play.Game.currentEncounter.enemies, e => Assert.Equal(e.maxHp * 0.75f, e.hp, 3));
		// The blessing's last uses run out during M2; after that the mission's hpDeduction is 0.
		Assert.True(Play.WaitFor(() => Player.iapSkill == null, 100));
		Assert.Equal(0f, Play.Game.currentMission.hpDeduction);
		Play.NoErrors();
	}
}
