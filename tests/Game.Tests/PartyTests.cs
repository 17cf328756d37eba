using System;
using System.Reflection;
using StandIn;
using Xunit;

/// <summary>Calling heroes into battle, boosting and removing them, active skills, tutorial prompts.</summary>
public class PartyTests
{
	static PartyManager Party { get { return Play.Game.partyManager; } }

	/// <summary>A new program start: Play's restart keeps the statics an earlier test left.</summary>
	static void NewGame()
	{
		GameManager.battleMode = false;
		Play.NewGame();
	}

	static PartyMember Bench(string name)
	{
		PartyMember member = PartyFactory.Instance.GetPartyMember(name);
		Party.AddMemberToBench(member);
		return member;
	}

	/// <summary>Starts M1 with boost exp to spend and the hero grid open.</summary>
	static void StartMission(float boost)
	{
		Play.Tap("Pin M1");
		Play.Tap("startButton");
		Play.Wait(1);
		Play.Game.playerManager.AddBoost(boost);
		Open("partyButtons0");
	}

	/// <summary>Taps a button that opens a panel and lets the panel start.</summary>
	static void Open(string button)
	{
		Play.Tap(button);
		Play.Wait(0.1f);
	}

	/// <summary>Runs frames until a fight with living monsters is on.</summary>
	static void Battle()
	{
		Assert.True(Play.WaitFor(() => GameManager.battleMode && Play.Game.currentEncounter != null && !Play.Game.currentEncounter.IsEliminated(), 100));
	}

	/// <summary>Taps a skill button and lets the cut-in play out and the skill land.</summary>
	static void Skill(int slot)
	{
		Play.Tap("skillButtons" + slot + "/button");
		CutIn();
	}

	static void CutIn()
	{
		for(int i = 0; i < 6; i++)
		{
			Play.MoveClock(1);
			Play.Wait(0.2f);
		}
		Play.Wait(0.6f);
	}

	[Fact]
	public void CallBoostAndRemoveAHero()
	{
		NewGame();
		PartyMember crow = Bench("Hopping Crow");
		StartMission(100);
		Assert.Contains("HeroGridPanel(Clone)/costLabel: 20", Play.Screen);
		Play.Tap("addButton");
		Play.Wait(0.6f);
		Assert.Equal(HeroPlacement.PARTY, crow.placement);
		Assert.Equal(80, Play.Game.playerManager.boostExp);
		Assert.Contains("skillButtons0/skillLabel: Strike", Play.Screen);
		Assert.DoesNotContain("partyButtonLabels0", Play.Screen);

		Open("levelUpButton");
		Play.Tap("boostButton");
		Assert.Equal(2, crow.boost);
		Assert.Equal(40, Play.Game.playerManager.boostExp);
		Assert.Contains("entries0/boost: 90", Play.Screen);
		// Under a Blessing of Boost the refund still gives back what was paid, and earns nothing.
		Play.Game.playerManager.AddResourceMultiplier("Boost", 3);
		Play.Tap("removeButton");
		// The last boost (priced at boost 1) comes back; the hero leaves with its boost.
		Assert.Equal(80, Play.Game.playerManager.boostExp);
		Assert.Equal(100, Play.Game.playerManager.missionBoost);
		Assert.Empty(Party.members);
		Assert.Equal(1, crow.boost);
		Assert.Contains("noMemLabel: No heroes in the party.", Play.Screen);

		// Called from the grid's second page, the hero shows on the first page, highlighted and in the info pane.
		foreach(string name in new[] { "Novisse", "Wadjet", "Spring Sentry", "Screaming Eagle", "Stone Raven", "Big Bear", "Ice Queen", "Ssweh the White", "Steropes" })
			Bench(name);
		Battle();
		Play.Game.playerManager.AddBoost(1000);
		Open("partyButtons0");
		Play.Tap("nextButton");
		Play.Tap("gridButtons0");
		Play.Tap("addButton");
		Play.Wait(0.6f);
		Assert.Contains("HeroGridPanel(Clone)/pageLabel: 1 / 2", Play.Screen);
		Assert.Contains("HeroGridPanel(Clone)/heroName: Steropes", Play.Screen);
		Assert.Equal("Steropes", Party.members[0].name);
		Play.NoErrors();
	}

	[Fact]
	public void CallsAndBoostsAreRefusedWhenTheyCannotBePaid()
	{
		NewGame();
		PartyMember crow = Bench("Hopping Crow");
		StartMission(19);
		Play.Tap("addButton");
		Assert.Empty(Party.members);
		Assert.Equal(19, Play.Game.playerManager.boostExp);

		Play.Game.playerManager.AddBoost(41);
		Open("partyButtons0");
		Play.Tap("addButton");
		// The called hero shows first in the grid; calling it again is refused.
		Play.Tap("addButton");
		Play.Wait(0.6f);
		Assert.Single(Party.members);
		Assert.Equal(40, Play.Game.playerManager.boostExp);

		Open("levelUpButton");
		Play.Tap("boostButton");
		Play.Tap("boostButton");
		Assert.Equal(2, crow.boost);
		Assert.Equal(0, Play.Game.playerManager.boostExp);
		Play.NoErrors();
	}

	/// <summary>
	/// Calls the heroes when the first fight starts: a called hero's first attack waits for its
	/// attack timer, so the monsters are still whole while its skill is tried.
	/// </summary>
	static void CallAtFirstFight(int heroes)
	{
		Battle();
		if(heroes == 1)
			Play.Tap("addButton");
		else
			for(int i = 0; i < heroes; i++)
			{
				Play.Tap("gridButtons0(Clone)");
				Play.Tap("addButton");
			}
		Play.Wait(0.6f);
	}

	[Fact]
	public void SkillButtonPlaysTheCutInThenStrikesAndCoolsDown()
	{
		NewGame();
		PartyMember crow = Bench("Hopping Crow");
		StartMission(20);
		CallAtFirstFight(1);
		Play.Tap("skillButtons0/button");
		Assert.Contains("SkillAnimPanel(Clone)/skillLabel: Strike", Play.Screen);
		CutIn();
		Assert.DoesNotContain("SkillAnimPanel", Play.Screen);
		Assert.Contains(": " + MathUtil.GetNumericString(MathUtil.GetSkillDamage(crow)), Play.Screen);
		Assert.Matches("skillButtons0/label: (59|60) s", Play.Screen);
		Play.Tap("skillButtons0/button");
		Assert.DoesNotContain("SkillAnimPanel", Play.Screen);

		Play.Wait(70);
		Assert.Null(crow.activeSkill.timer);
		Assert.DoesNotContain("skillButtons0/label", Play.Screen);
	}

	[Fact]
	public void AHeldSkillButtonIsNoBattlefieldTap()
	{
		NewGame();
		Bench("Hopping Crow");
		StartMission(20);
		CallAtFirstFight(1);
		UnityEngine.GameObject button = Play.Game.viewManager.partyView.skillButtons[0].button.gameObject;
		UIEventListener.Get(button).onPress(button, true);
		int taps = Play.Game.playerManager.missionTap;
		Play.Tap("tapArea");
		Assert.Equal(taps, Play.Game.playerManager.missionTap);
		UIEventListener.Get(button).onPress(button, false);
		CutIn();
		Play.Tap("tapArea");
		Assert.Equal(taps + 1, Play.Game.playerManager.missionTap);
	}

	[Fact]
	public void AnEmpowerBoostsOneSkillAndAHeroMadeOnTheMapAutoTaps()
	{
		NewGame();
		PartyMember steropes = Bench("Steropes");
		PartyMember wadjet = Bench("Great Wadjet");
		StartMission(110);
		CallAtFirstFight(2);
		Skill(Party.members.IndexOf(steropes));
		Assert.Equal(MathUtil.GetEffectMultiplier(steropes), PlayerSkill.nextMultiplier);
		Skill(Party.members.IndexOf(wadjet));
		Assert.True(wadjet.activeSkill.effectMode);
		Assert.Equal(0, PlayerSkill.nextMultiplier);
		// The empower ends after the auto tap used it: nothing is left to take back.
		Play.Wait(20);
		Assert.Equal(0, PlayerSkill.nextMultiplier);
		Assert.False(wadjet.activeSkill.effectMode);
		Play.NoErrors();
	}

	[Fact]
	public void TutorialPromptsShowOnceAndAreSavedByName()
	{
		NewGame();
		PartyMember novisse = Bench("Elder Novisse");
		StartMission(60);
		Assert.Contains("CMBTutorial(Clone)/messageLabel: Call a hero into battle.", Play.Screen);
		Play.Tap("addButton");
		Battle();
		Assert.Contains("CMBTutorial(Clone)/messageLabel: Tap the monsters to attack them!", Play.Screen);
		Play.Wait(1.5f);
		Assert.DoesNotContain("CMBTutorial", Play.Screen);
		Play.WaitFor(() => !GameManager.battleMode, 20);
		Assert.Contains("CMBTutorial(Clone)/messageLabel: Tap outside battle to heal.", Play.Screen);
		Play.Game.playerManager.AddBoost(MathUtil.GetHeroBoostCost(novisse));
		Assert.Contains("CMBTutorial(Clone)/messageLabel: Boost a hero to make it stronger.", Play.Screen);
		// A heal tap with the only hero down finds nobody to heal: a hidden slot holds no hero.
		Play.Wait(1.5f);
		novisse.ApplyDamage(novisse.maxHp);
		Play.Tap("tapArea");
		Play.NoErrors();

		Host.Quit();
		GameManager.battleMode = false;
		Play.Restart();
		Assert.True(TutorialHandler.Instance.triggers[TutorialKey.TAP_KILL]);
		Assert.True(TutorialHandler.Instance.triggers[TutorialKey.TAP_HEAL]);
		Assert.False(TutorialHandler.Instance.triggers[TutorialKey.SUMMON]);
		Bench("Novisse");
		Battle();
		Play.Game.playerManager.AddBoost(1000);
		Assert.DoesNotContain("CMBTutorial", Play.Screen);
	}
}
