/*
 * Drives the game through its panels by tap name and checks both the screen text and the managers
 * behind it: summoning heroes from runes, breaking the summon crystal, equipping and evolving from
 * the hero profile, paging the bench and equip popup, and upgrading artifacts. Each test begins
 * with NewGame, which zeroes MathUtil's public static fields before Play.NewGame, so bonuses from
 * an earlier test in the process do not carry in. The artifact tests clear those fields again in
 * finally, because their bonuses stay in MathUtil after the test ends. Every test ends with
 * Play.NoErrors.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using StandIn;
using Xunit;

/// <summary>Heroes (grid, bench, profile, equip, evolve), summons (runes, crystal) and artifacts.</summary>
public class HeroTests
{
	/// <summary>
	/// Both shortcuts read Play.Game on each use, so they follow whichever game NewGame or Restart
	/// last created.
	/// </summary>
	static PlayerManager Pm { get { return Play.Game.playerManager; } }
	static PartyManager Party { get { return Play.Game.partyManager; } }

	/// <summary>A tap, then a frame for a panel it opens to start.</summary>
	static void Tap(string name)
	{
		Play.Tap(name);
		Play.Wait(0.04f);
	}

	/// <summary>25 taps shatter the crystal; the explosion lasts 5 s.</summary>
	static void BreakCrystal()
	{
		for(int i = 0; i < 25; i++)
			Play.Tap("crystalPrefab(Clone)");
		// Waiting one second past the 5 s explosion leaves the screen on what the summon opens
		// next, such as the hero profile.
		Play.Wait(6);
	}

	/// <summary>MathUtil's shared bonuses outlive a game in this process; a new process starts without them.</summary>
	static void ClearBonuses()
	{
		// Sets every public static field to 0f through reflection, so this assumes each of them is
		// a float; SetValue throws for a field of another type.
		foreach(FieldInfo field in typeof(MathUtil).GetFields(BindingFlags.Public | BindingFlags.Static))
			field.SetValue(null, 0f);
	}

	static void NewGame()
	{
		// Clearing comes before Play.NewGame so the new game starts from zero bonuses rather than
		// adding to an earlier test's.
		ClearBonuses();
		Play.NewGame();
	}

	[Fact]
	public void SummonGivesANewHeroThenExpForTheSameHero()
	{
		NewGame();
		// Four runes cover two summons of this hero: the first takes the count from 4 to 2, the
		// second from 2 to 0, matching the "2 / 2" requirement shown in between.
		Play.Give("RUNE_HOPPING_CROW", 4);
		Tap("summonButton");
		Tap("SummonPanel(Clone)/tributeEntry/button");
		Assert.Contains("CrystalPanel(Clone)/breakLabel: Tap the crystal to break it!", Play.Screen);
		BreakCrystal();
		Assert.Contains("HeroProfilePanel(Clone)/nameValue: Hopping Crow", Play.Screen);
		// A first summon puts the new hero on the bench, not in the party.
		Assert.Equal(HeroPlacement.BENCH, Party.memberBench.Single().placement);
		Assert.Equal(2, Pm.GetItemCount("RUNE_HOPPING_CROW"));

		Tap("confirmButton");
		Assert.Contains("SummonPanel(Clone)/tributeEntry/requirements0/Count:   2 / 2", Play.Screen);
		Tap("SummonPanel(Clone)/tributeEntry/button");
		BreakCrystal();
		Play.Wait(2.5f);
		// A repeat summon of an owned hero adds no second bench entry; its exp raises the existing
		// hero to level 2.
		Assert.Single(Party.memberBench);
		Assert.Contains("HeroProfilePanel(Clone)/levelValue: Level 2", Play.Screen);
		Assert.Equal(0, Pm.GetItemCount("RUNE_HOPPING_CROW"));

		// M2's end hands out its rewards and a loot from its list: the next hero's runes and an artifact.
		Play.Game.currentMission = EnemyFactory.Instance.GetMission("M2");
		// The first id in M2's loot list that ItemFactory resolves to an Artifact is queued as a
		// pending loot, so the reward screen has an artifact to hand over besides M2's fixed
		// rewards.
		string artifact = Play.Game.currentMission.loots.First(id => ItemFactory.Instance.GetItem(id) is Artifact);
		Party.loots.Add(new KeyValuePair<string, LootData>(artifact, new LootData { name = artifact, count = 1 }));
		Play.Game.enemyManager.DisplayMissionReward();
		Play.Wait(5);
		Assert.Equal(5, Pm.GetItemCount("RUNE_NOVISSE"));
		Assert.Equal(artifact, Pm.artifacts.Single().id);
		Play.NoErrors();
	}

	[Fact]
	public void SummonNeedsRunesSpendsOnlyOnBreakAndExpOverTheCostLevelsUp()
	{
		NewGame();
		Play.Give("RUNE_STEROPES", 14);
		Tap("summonButton");
		// The fourth entry ([3]) is not met by the 14 RUNE_STEROPES given, so its button opens no
		// crystal.
		Tap("grid/tributeEntry(Clone)[3]/button");
		Assert.DoesNotContain("CrystalPanel", Play.Screen);

		Play.Give("RUNE_HOPPING_CROW", 4);
		Tap("closeButton");
		Tap("summonButton");
		Tap("SummonPanel(Clone)/tributeEntry/button");
		// Closing the crystal before it is broken spends nothing: after the 6 s an explosion would
		// take, the runes are still 4 and the bench is empty.
		Tap("closeButton");
		Play.Wait(6);
		Assert.Contains("SummonPanel", Play.Screen);
		Assert.Equal(4, Pm.GetItemCount("RUNE_HOPPING_CROW"));
		Assert.Empty(Party.memberBench);

		// The 30 exp added here is still there after the summon, as levelExp 30 at level 2 on the
		// single bench hero.
		Play.Hero("Hopping Crow").AddExp(30);
		Tap("SummonPanel(Clone)/tributeEntry/button");
		BreakCrystal();
		Play.Wait(2.5f);
		PartyMember crow = Party.memberBench.Single();
		Assert.Equal(2, crow.level);
		Assert.Equal(30, crow.levelExp);
		Play.NoErrors();
	}

	[Fact]
	public void ProfileEquipsFromThePopupThenEvolves()
	{
		NewGame();
		Play.Hero("Hopping Crow");
		Play.Give("EQUIP_SWORD");
		Play.Give("EQUIP_SWORD+");
		Play.Give("EQUIP_MAIL");
		Play.Give("EQUIP_RING");
		// The second summon button opens the hero grid, which lists the crow made by Play.Hero.
		Tap("summonButton2");
		Assert.Contains("HeroGridPanel(Clone)/heroName: Hopping Crow", Play.Screen);
		Tap("partyButton");
		Tap("selection0/viewButton");
		// Base damage 3 becomes 8 once SWORD+ is on the first equip slot; the plain sword stays in
		// stock, so the popup button tapped held SWORD+.
		Assert.Contains("HeroProfilePanel(Clone)/damageValue: 3", Play.Screen);

		Tap("equipButtons0");
		Tap("gridButtons0(Clone)");
		Tap("useButton");
		Assert.Contains("HeroProfilePanel(Clone)/damageValue: 8", Play.Screen);
		Assert.Equal(0, Pm.GetItemCount("EQUIP_SWORD+"));
		Assert.Equal(1, Pm.GetItemCount("EQUIP_SWORD"));

		Tap("evolveButton");
		// Evolving does nothing while slots 1 and 2 are empty: no crystal appears until the mail
		// and ring are on, which also bring hp to 30.
		Assert.DoesNotContain("CrystalPanel", Play.Screen);
		Tap("equipButtons1");
		Tap("useButton");
		Tap("equipButtons2");
		Tap("useButton");
		Assert.Contains("HeroProfilePanel(Clone)/hpValue: 30", Play.Screen);
		Tap("evolveButton");
		BreakCrystal();
		// The evolved hero takes the place of the old one on the bench instead of being added
		// beside it.
		Assert.Contains("HeroProfilePanel(Clone)/nameValue: Screaming Eagle", Play.Screen);
		Assert.Equal("Screaming Eagle", Party.memberBench.Single().name);
		Play.NoErrors();
	}

	[Fact]
	public void EquipPopupListsOnlyFittingItemsAndBenchPages()
	{
		NewGame();
		// Five heroes make the bench span two pages: after nextButton, Big Bear is first on the
		// second page and Novisse is off screen.
		foreach(string name in new[] { "Novisse", "Wadjet", "Spring Sentry", "Steropes", "Big Bear" })
			Play.Hero(name);
		Play.Give("EQUIP_SWORD");
		Tap("partyButton");
		Tap("nextButton");
		Assert.Contains("selection0/heroName: Big Bear", Play.Screen);
		Assert.DoesNotContain("Novisse", Play.Screen);
		Tap("selection0/viewButton");

		// Neither of Big Bear's first two slots accepts EQUIP_SWORD; tapping use with nothing to
		// pick changes nothing, so the sword stays in stock and slot 0 stays null.
		Tap("equipButtons1");
		Assert.Contains("itemPopupPrefab(Clone)/emptyLabel: No equipment fits this slot.", Play.Screen);
		Tap("useButton");
		Tap("closeButton");
		Tap("equipButtons0");
		Assert.Contains("emptyLabel: No equipment fits this slot.", Play.Screen);
		Assert.Equal(1, Pm.GetItemCount("EQUIP_SWORD"));
		Assert.Null(Party.memberBench.Last().equipments[0]);

		// Picked on the last slot of a full first page, then on the shorter last page.
		Tap("closeButton");
		// Ten SWORD+ overflow the popup's first page; picking on both pages before one use still
		// equips a single sword, leaving 9.
		Play.Give("EQUIP_SWORD+", 10);
		Tap("equipButtons0");
		Tap("gridButtons0(Clone)[7]");
		Tap("nextButton");
		Tap("gridButtons0");
		Tap("useButton");
		Assert.Equal("EQUIP_SWORD+", Party.memberBench.Last().equipments[0].id);
		Assert.Equal(9, Pm.GetItemCount("EQUIP_SWORD+"));
		Play.NoErrors();
	}

	[Fact]
	public void ArtifactUpgradeSpendsGoldAndRaisesTheEffect()
	{
		NewGame();
		try
		{
			Play.Hero("Novisse");
			Play.Give("ARTIFACT_SWORD_GLYPH");
			PartyDpsArtifact glyph = (PartyDpsArtifact)Pm.artifacts.Single();
			float first = glyph.addDps;
			// The starting addDps must lie within 25% of 2, with 1% slack on the upper end.
			Assert.InRange(first, 2 * 0.75f, 2 * 1.25f * 1.01f);
			// The 10 gold covers one upgrade; cost is read before it, since the next cost is
			// double.
			Pm.AddResource("Gold", 10);
			int cost = glyph.cost;
			Tap("artifactsButton");
			Assert.Contains("entries0/upgradeButton: Upgrade (" + cost + ")", Play.Screen);
			Tap("upgradeButton");
			Assert.Equal(10 - cost, Pm.GetResourceCount("Gold"));
			Assert.Equal(1, glyph.level);
			// One upgrade multiplies addDps by 1.5; since ClearBonuses zeroed MathUtil.addDps
			// first, the shared value now equals this glyph's alone.
			Assert.Equal(first * 1.5f, glyph.addDps, 3);
			Assert.Equal(glyph.addDps, MathUtil.addDps, 3);
			Assert.Contains("entries0/descLabel: +" + MathUtil.GetNumericString(glyph.addDps) + " party dps.", Play.Screen);
			Assert.Contains("entries0/upgradeButton: Upgrade (" + cost * 2 + ")", Play.Screen);
			Tap("summonButton2");
			// The grid's battle value adds the glyph's addDps to Novisse's 4.
			Assert.Contains("HeroGridPanel(Clone)/battleValue: " + MathUtil.GetNumericString(4 + glyph.addDps), Play.Screen);
			Play.NoErrors();
		}
		finally { ClearBonuses(); }
	}

	[Fact]
	public void ArtifactRulesGoldShortEffectsAndRestart()
	{
		NewGame();
		try
		{
			PartyMember crow = Play.Hero("Hopping Crow");
			Play.Give("ARTIFACT_HEART_GLYPH");
			PartyHpArtifact heart = (PartyHpArtifact)Pm.artifacts.Single();
			// The heart glyph's addHp lands on the crow's 20 max hp as soon as it is given.
			Assert.Equal(20 + heart.addHp, crow.maxHp, 3);
			Tap("artifactsButton");
			// With no gold the upgrade is refused: level and gold both stay 0.
			Tap("upgradeButton");
			Assert.Equal(0, heart.level);
			Assert.Equal(0, Pm.GetResourceCount("Gold"));

			Play.Give("ARTIFACT_WEALTH_GLYPH");
			ResourceArtifact wealth = (ResourceArtifact)Pm.artifacts.Last();
			Pm.AddResource("Gold", 100);
			// The wealth multiplier lies within 25% of 0.5; gold added afterwards is scaled by 1 +
			// multiplier, so at 0.5 the 100 added becomes 150.
			Assert.InRange(wealth.resourceMultiplier, 0.5f * 0.75f, 0.5f * 1.25f * 1.01f);
			Assert.Equal(100 * (1 + wealth.resourceMultiplier), Pm.GetResourceCount("Gold"), 2);

			Tap("artifactsButton");
			Tap("ArtifactsPanel(Clone)/entries0/upgradeButton");
			Assert.Equal(1, heart.level);
			// Short of the heart's new cost, the entry cloned from its row still takes the cheaper glyph's upgrade.
			Pm.UseResource("Gold", Pm.GetResourceCount("Gold"));
			// The 1 gold added is scaled by the wealth multiplier, leaving between 1.375 and about
			// 1.63 gold.
			Pm.AddResource("Gold", 1);
			Tap("artifactsButton");
			Tap("entries0(Clone)/upgradeButton");
			Assert.Equal(1, wealth.level);
			Play.Give("ARTIFACT_MANA_BURN");
			// Quit then Restart loads the game again; MathUtil is cleared in between so the
			// reloaded artifacts build the bonuses from zero, as in a new process.
			Host.Quit();
			ClearBonuses();
			Play.Restart();
			heart = (PartyHpArtifact)Pm.artifacts.First();
			Assert.Equal(1, heart.level);
			// The reloaded heart keeps level 1, so its addHp is its roll within 25% of 5, times
			// 1.5.
			Assert.InRange(heart.addHp, 5 * 0.75f * 1.5f, 5 * 1.25f * 1.01f * 1.5f);
			Assert.Equal(20 + heart.addHp, Party.memberBench.Single().maxHp, 3);
			// A hero loaded before the artifacts still pays the boost cost less the reduction.
			float reduction = Pm.artifacts.OfType<ReduceBoostArtifact>().Single().reduction;
			Assert.Equal(40 - reduction, Party.memberBench.Single().boostExp, 3);
			Play.NoErrors();
		}
		finally { ClearBonuses(); }
	}
}
