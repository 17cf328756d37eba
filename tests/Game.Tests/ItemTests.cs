/*
 * Plays the inventory, achievement, raid and gold-store flows through the panels, checking gold,
 * item stacks and counts, and which grid slot is highlighted. Helpers find the open ItemPanel, tap
 * one grid slot by renaming it, read a slot's highlight from its background's green channel, and
 * list the raid markers under the first map pin. These tests call Play.NewGame without clearing
 * MathUtil, so the artifact test compares addDps to the value it found at its start.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Inventory, achievements, raids and buying gold, played through the panels.</summary>
public class ItemTests
{
	static PlayerManager Pm { get { return Play.Game.playerManager; } }
	static float Gold { get { return Pm.GetResourceCount("Gold"); } }
	/// <summary>
	/// Looked up on each use; gives null when no active ItemPanel exists, since FindObjectsOfType
	/// skips inactive objects.
	/// </summary>
	static ItemPanel Items { get { return Object.FindObjectOfType<ItemPanel>(); } }

	/// <summary>Grid slots share one name; the tapped one gets its own.</summary>
	static void TapSlot(int slot)
	{
		Items.gridButtons[slot].name = "slot" + slot;
		Play.Tap("slot" + slot);
	}

	static bool Lit(int slot)
	{
		// A slot counts as lit only when its BG sprite's green channel is exactly 1.
		return Items.gridButtons[slot].transform.FindChild("BG").GetComponent<UISprite>().color.g == 1f;
	}

	static string Markers()
	{
		// Only the first pin's children are read; destroyed markers compare equal to null and are
		// left out, as are names starting with raidLatest. Names are joined with commas in child
		// order, so one marker gives its bare name and none gives "".
		return string.Join(",", Play.Game.viewManager.map.pins[0].transform.Cast<Transform>()
			.Where(t => t.gameObject != null && t.name.StartsWith("raid") && !t.name.StartsWith("raidLatest")).Select(t => t.name));
	}

	[Fact]
	public void ItemPanelExpandsUsesUpgradesAndBreaks()
	{
		Play.NewGame();
		// Read before anything is given, because earlier tests may have left a bonus in MathUtil.
		float dps = MathUtil.addDps;
		Play.Give("ITEM_NATURE_ESSENCE", 2);
		Play.Give("ARTIFACT_SWORD_GLYPH");
		Play.Give("EQUIP_SWORD+");
		Pm.AddResource("Gold", 10);
		Play.Tap("itemButton");
		Assert.Contains("itemCountLabel: 4 / 16", Play.Screen);
		// Expanding costs 3 gold (10 to 7) and adds 3 slots (16 to 19); the next expansion is
		// priced at 6.
		Play.Tap("expandButton");
		Assert.Equal(7, Gold);
		Assert.Contains("itemCountLabel: 4 / 19", Play.Screen);
		Assert.Contains("expandButton/CostLabel: 6", Play.Screen);
		// Slot 1 holds the two Nature Essences as one stack; using one leaves a stack of 1.
		TapSlot(1);
		Play.Tap("conUseButton");
		Assert.Equal(1, Pm.itemStackCount["ITEM_NATURE_ESSENCE"]);
		TapSlot(2);
		Artifact glyph = (Artifact)Pm.items[2];
		// The upgrade costs 1 gold (7 to 6) and raises MathUtil.addDps; breaking refunds that 1
		// gold and takes the bonus back out.
		Play.Tap("artUpgradeButton");
		Assert.Equal(1, glyph.level);
		Assert.Equal(6, Gold);
		Assert.True(MathUtil.addDps > dps);
		Play.Tap("artBreakButton");
		Assert.Equal(7, Gold);
		Assert.Equal(dps, MathUtil.addDps, 4);
		// The equipment slides into the broken artifact's slot and shows its bonuses.
		Assert.Contains("equipDescLabel: A steel sword.  +5 Dps +1 Tap", Play.Screen);
		Assert.True(Lit(2));
		Play.NoErrors();
	}

	[Fact]
	public void OnPageTwoTheUsedOrBrokenItemsSlotStaysHighlighted()
	{
		Play.NewGame();
		// Sixteen sigils push the glyph and the essence stack onto the second page, where slot 1
		// is the glyph and slot 2 the essences.
		Play.Give("ITEM_BCLAN_SIGIL", 16);
		Play.Give("ARTIFACT_SWORD_GLYPH");
		Play.Give("ITEM_NATURE_ESSENCE", 2);
		Play.Tap("itemButton");
		Play.Tap("nextButton");
		TapSlot(2);
		Play.Tap("conUseButton");
		Assert.Equal(1, Pm.itemStackCount["ITEM_NATURE_ESSENCE"]);
		// The highlight stays on the used slot of page two instead of moving to the page's first
		// slot.
		Assert.True(Lit(2) && !Lit(0));
		Play.Tap("conBreakButton");
		// The last item is gone: the selection moves back to the artifact before it.
		Assert.Equal(18, Pm.items.Count);
		Assert.True(Lit(1));
		Assert.Contains("artNameLabel: Sword Glyph", Play.Screen);
		Play.NoErrors();
	}

	[Fact]
	public void ShortOfGoldNothingIsBoughtAndTheMessageLeadsBack()
	{
		Play.NewGame();
		Play.Give("ARTIFACT_SWORD_GLYPH");
		Play.Tap("itemButton");
		Play.Tap("expandButton");
		// With 0 gold the message replaces the ItemPanel and the slot count stays 16; confirm
		// brings the ItemPanel back, which TapSlot needs next.
		Assert.Contains("messageLabel: Not enough gold.", Play.Screen);
		Assert.DoesNotContain("ItemPanel", Play.Screen);
		Assert.Equal(16, Pm.invSlot);
		Play.Tap("confirmButton");
		TapSlot(1);
		// Upgrading with no gold shows the same message and leaves the artifact at level 0.
		Play.Tap("artUpgradeButton");
		Assert.Contains("Not enough gold.", Play.Screen);
		Assert.Equal(0, ((Artifact)Pm.items[1]).level);
		Assert.Equal(0, Gold);
		Play.NoErrors();
	}

	[Fact]
	public void BattleTapsCountAndAReachedGoalIsClaimedInThePanel()
	{
		Play.NewGame();
		GameAchievement finger = AchievementManager.Instance.achievements["ACHIEVEMENT_GOD_FINGER"];
		Play.Tap("Pin M1");
		Play.Tap("startButton");
		Play.Wait(3);
		Play.Tap("tapArea");
		Play.Wait(1);
		// The battle tap counts its damage toward the God Finger progress, so progress is at least
		// one TapDamage.
		Assert.True(finger.progress >= Pm.TapDamage);
		// 500 more reaches the first goal; its claim is on the panel's second page, pays 5 gold,
		// then the description moves on to the 50000 goal.
		AchievementManager.Instance.AddCount("ACHIEVEMENT_GOD_FINGER", 500);
		Play.Tap("achievementsButton");
		Play.Tap("nextButton");
		Assert.Contains("claimButton: Claim 5 Gold", Play.Screen);
		float gold = Gold;
		Play.Tap("claimButton");
		Assert.Equal(gold + 5, Gold);
		Assert.Contains("descLabel: Deal 50000 tap damage.", Play.Screen);
		Play.NoErrors();
	}

	[Fact]
	public void GoalsAreReachedInOrderAndEachRewardIsPaidOnceAcrossARestart()
	{
		Play.NewGame();
		// Nine counts reach only the first of three goals; the 41 added next make 50.
		AchievementManager.Instance.AddCount("ACHIEVEMENT_MISSION_POSSIBLE", 9);
		Assert.Equal(new[] { true, false, false }, AchievementManager.Instance.achievements["ACHIEVEMENT_MISSION_POSSIBLE"].done);
		AchievementManager.Instance.AddCount("ACHIEVEMENT_MISSION_POSSIBLE", 41);
		Play.Tap("achievementsButton");
		// Expected totals: 5, then 25 (+20), then 75 (+50); the fourth claim finds every goal paid
		// and adds nothing.
		foreach(float gold in new float[] { 5, 25, 75, 75 })
		{
			Play.Tap("entries0/claimButton");
			Assert.Equal(gold, Gold);
		}
		Assert.Contains("entries0/claimButton: Complete", Play.Screen);
		// Claimed goals survive Quit and Restart: one more claim still leaves 75 gold.
		StandIn.Host.Quit();
		Play.Restart();
		Play.Tap("achievementsButton");
		Play.Tap("entries0/claimButton");
		Assert.Equal(75, Gold);
		Play.NoErrors();
	}

	[Fact]
	public void RaidRunsOnTheTimerAndEndsFromThePinWithRewards()
	{
		Play.NewGame();
		PartyMember hero = Play.Hero("Hopping Crow");
		// Without UnlockRaid the raid button opens no panel, as the next test checks.
		EnemyFactory.Instance.UnlockRaid("M1");
		Play.Tap("Pin M1");
		Play.Tap("raidButton");
		Play.Tap("gridButtons0");
		Assert.Contains("timeLabel: Time to complete: ", Play.Screen);
		Play.Tap("beginButton");
		Play.Wait(0.1f);
		Assert.Equal(HeroPlacement.RAID, hero.placement);
		Assert.Equal("raidMarker(Clone)", Markers());
		// Moving the clock 3790 s passes the raid's time; one short frame later the marker is
		// replaced by the complete one.
		Play.MoveClock(3790);
		Play.Wait(0.1f);
		Assert.Equal("raidCompleteMarker(Clone)", Markers());
		// Tapping the pin of a finished raid pays at once: 50 gold, the hero at level 2 and back
		// on the bench, before the reward panel is confirmed.
		Play.Tap("Pin M1");
		Assert.Contains("RewardsPanel(Clone)/titleLabel: Mission Complete", Play.Screen);
		Assert.Equal(50, Gold);
		Assert.Equal(2, hero.level);
		Assert.Equal(HeroPlacement.BENCH, hero.placement);
		Play.Wait(3);
		Play.Tap("confirmButton");
		Assert.Equal("", Markers());
		// The tap that closed the rewards does not open the raided mission again.
		Assert.DoesNotContain("MissionsPanel", Play.Screen);
		Play.NoErrors();
	}

	[Fact]
	public void RaidNeedsAClearedMissionAPickedHeroAndItsTime()
	{
		Play.NewGame();
		Play.Hero("Hopping Crow");
		PartyMember other = Play.Hero("Novisse");
		Play.Tap("Pin M1");
		Play.Tap("raidButton");
		Assert.DoesNotContain("RaidPanel", Play.Screen);
		Play.Tap("missionPanel/closeButton");
		// M1 gets both its raid and its level unlocked, and M2 its raid, so M2's raid panel can
		// open later.
		EnemyFactory.Instance.UnlockRaid("M1");
		EnemyFactory.Instance.UnlockLevel("M1");
		EnemyFactory.Instance.UnlockRaid("M2");
		Play.Tap("Pin M1");
		Play.Tap("raidButton");
		// Begin with no hero picked starts no raid.
		Play.Tap("beginButton");
		Assert.Empty(RaidManager.Instance.raids);
		Play.Tap("gridButtons0");
		Play.Tap("beginButton");
		Assert.Single(RaidManager.Instance.raids);
		// Before its time the pin opens the mission, whose raid button stays off.
		Play.Tap("Pin M1");
		Play.Tap("raidButton");
		Assert.DoesNotContain("RaidPanel", Play.Screen);
		Assert.Single(RaidManager.Instance.raids);
		// The hero on the raid is not offered for another one.
		Play.Tap("missionPanel/closeButton");
		Play.Tap("Pin M2");
		Play.Tap("raidButton");
		// Only the hero not on M1's raid is offered: a single grid button, showing Novisse's icon.
		RaidPanel panel = Object.FindObjectOfType<RaidPanel>();
		Assert.Single(panel.gridButtons);
		Assert.Equal(other.icon, panel.gridButtons[0].transform.FindChild("HeroIcon").GetComponent<UISprite>().spriteName);
		Play.NoErrors();
	}

	[Fact]
	public void BuyGoldFromTheSummonPanelTheStoreAnswersUnpaid()
	{
		Play.NewGame();
		Play.Tap("summonButton");
		Play.Tap("buyButton");
		Assert.Contains("BuyGoldPanel(Clone)/countLabels3: 1000", Play.Screen);
		// With the store's default unpaid answer the pack adds no gold and the SummonPanel is
		// shown again.
		Play.Tap("buyButtons2");
		Assert.Equal(0, Gold);
		Assert.Contains("SummonPanel", Play.Screen);
		Play.NoErrors();
	}

	[Fact]
	public void APaidPurchaseCreditsThePacksGold()
	{
		Play.NewGame();
		Play.Tap("summonButton");
		Play.Tap("buyButton");
		// paysForTests is static, so it is reset in finally; otherwise later purchases in the
		// process would be paid. This pack credits 250 gold.
		AppStore.paysForTests = true;
		try { Play.Tap("buyButtons2"); }
		finally { AppStore.paysForTests = false; }
		Assert.Equal(250, Gold);
		Play.NoErrors();
	}
}
