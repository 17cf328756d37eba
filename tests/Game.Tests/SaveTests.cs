/*
 * Checks saving and loading through full restarts. Most tests start a new install with
 * Play.NewGame, change some state, call Host.Quit to save as the game does on exit, then call
 * Play.Restart on the same data folder and check what came back. Time is faked in two ways: Later
 * moves the game's wall clock forward for timers that read it, and Away rewrites the save server's
 * users file so the last log time looks older. The cloud tests set the save server folder, sign-in
 * user and offline switch through environment variables, and clear them in finally blocks so later
 * tests start without them.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using StandIn;
using UnityEngine;
using Xunit;

/// <summary>Save and load, cloud save, energy.</summary>
public class SaveTests
{
	static GameManager Game { get { return Play.Game; } }
	static PlayerManager Player { get { return Play.Game.playerManager; } }
	/// <summary>
	/// A getter rather than a stored field, so each use reads whatever EnemyFactory.Instance holds
	/// at that moment, including after a Restart.
	/// </summary>
	static MissionData M1 { get { return EnemyFactory.Instance.missions[0]; } }

	/// <summary>Moves the game's wall clock (GameManager.realtimeSinceStartup) on.</summary>
	static void Later(float seconds)
	{
		Play.MoveClock(seconds);
		// The short wait runs frames so timers and the periodic save see the new time. For
		// example, Later(31) gets past the 30-second save timer and Later(29) does not.
		Play.Wait(0.1f);
	}

	/// <summary>The player was away: the save server's last log time of every user moves back.</summary>
	static void Away(float seconds, string server = null)
	{
		// With no server given, it uses the save_server folder inside the current data folder.
		var file = Path.Combine(server ?? Path.Combine(Play.dataDir, "save_server"), "users.txt");
		// Every line is rewritten. Each line must have at least three tab-separated fields, or the
		// indexing throws.
		File.WriteAllLines(file, File.ReadAllLines(file).Select(line =>
		{
			var u = line.Split('\t');
			// The third field is a time read and written with the invariant culture, so a
			// comma-decimal locale cannot misread it. Subtracting moves the time back, so 1000.5
			// with seconds 300 becomes 700.5.
			u[2] = (double.Parse(u[2], CultureInfo.InvariantCulture) - seconds).ToString(CultureInfo.InvariantCulture);
			return string.Join("\t", u);
		}));
	}

	static void Heroes(params string[] names)
	{
		// Heroes are benched in argument order, so a bench index matches the argument position
		// that AddMember takes.
		foreach(var name in names)
			Game.partyManager.AddMemberToBench(PartyFactory.Instance.GetPartyMember(name));
	}

	[Fact]
	public void QuitSavesAndTheNextStartRestoresEverything()
	{
		Play.NewGame();
		Heroes("Hopping Crow", "Novisse", "Wadjet");
		Game.partyManager.AddMember(0);
		Game.partyManager.AddMember(1);
		Player.AddResource("Gold", 120);
		Player.AddItem(ItemFactory.Instance.GetItem("EQUIP_SWORD"));
		AchievementManager.Instance.AddCount("ACHIEVEMENT_LIKE_A_BOSS", 3);
		Player.items[0].ResolveRoutine();	// the inventory expanded once
		Play.Tap("Pin M1");
		Play.Tap("startButton");
		Play.Wait(1);
		Assert.True(TutorialHandler.Instance.triggers[TutorialKey.TAP_HEAL]);
		Host.Quit();

		Play.Restart();
		Assert.Equal(new[] { "Hopping Crow", "Novisse" }, Game.partyManager.members.Select(m => m.name));
		Assert.Equal(HeroPlacement.BENCH, Game.partyManager.memberBench[2].placement);
		Assert.Equal(120, Player.GetResourceCount("Gold"));
		// The sword lands at index 1 because index 0 already held the inventory expansion that was
		// resolved before quitting.
		Assert.Equal("EQUIP_SWORD", Player.items[1].id);
		Assert.Equal(1, ((InvExpansion)Player.items[0]).expandCount);
		Assert.Equal(3, AchievementManager.Instance.achievements["ACHIEVEMENT_LIKE_A_BOSS"].progress);
		Assert.True(TutorialHandler.Instance.triggers[TutorialKey.TAP_HEAL]);
		Assert.Equal("M1", Game.currentMission.id);
		// M1's cooldown is 360 seconds (see the time-away test). The range allows for the second
		// waited and the restart.
		Assert.InRange(M1.cooldownTimer.GetRemainingTime(), 340, 360);
		// The skill buttons are rebuilt from the restored party; slot 1 is the second hero called.
		Assert.Contains("skillButtons1/skillLabel: Fireball", Play.Screen);
		// Full energy is 50 and M1 costs 5, which leaves 45.
		Assert.Contains("energyText: x45", Play.Screen);
		Play.NoErrors();
	}

	[Fact]
	public void QuitOnTheRewardsPanelBringsBackTheMapWithTheMissionsRewards()
	{
		Play.NewGame();
		Heroes("Elder Novisse", "Great Wadjet", "Steropes");
		for(int i = 0; i < 3; i++)
			Game.partyManager.AddMember(i);
		Play.Tap("Pin M1");
		Play.Tap("startButton");
		Assert.True(Play.WaitFor(() => Game.currentMission.IsComplete(), 300));
		Play.Wait(3);
		Assert.Contains("titleLabel: Mission Complete", Play.Screen);
		Host.Quit();
		Play.Restart();
		// After restarting from the rewards panel, the map comes back, the party is empty, and the
		// mission's 50 gold and rune have been paid.
		Assert.True(Game.viewManager.map.gameObject.activeInHierarchy);
		Assert.Empty(Game.partyManager.members);
		Assert.Equal(50, Player.GetResourceCount("Gold"));
		Assert.Contains(Player.items, i => i.id == "RUNE_HOPPING_CROW");
		Play.NoErrors();
	}

	[Fact]
	public void AWipedPlayerGetsTheResurrectChoiceAgainAfterARestart()
	{
		Play.NewGame();
		PartyMember hero = Play.Hero("Hopping Crow");
		Game.partyManager.AddMember(0);
		Player.AddResource("Gold", 10);
		Play.Tap("Pin M1");
		Play.Tap("startButton");
		Play.Wait(35);
		hero.ApplyDamage(hero.maxHp);
		Player.ApplyDamage(Player.hp);
		Host.Quit();
		Play.Restart();
		// The player's zero hp was saved, so the wiped state comes back.
		Assert.Contains("playerSprite/lifebar: 0%", Play.Screen);
		Play.Tap("resurrectButton");
		// Resurrecting costs 1 gold here, restores a quarter of max hp and revives the dead hero.
		Assert.Equal(9, Player.GetResourceCount("Gold"));
		Assert.Equal(Player.maxHp * 0.25f, Player.hp);
		Assert.False(Game.partyManager.members[0].dead);
		Play.NoErrors();
	}

	[Fact]
	public void FocusLossTheThirtySecondTimerAndAMissionStartSaveWithoutQuitting()
	{
		Play.NewGame();
		Player.AddResource("Gold", 10);
		Host.Focus(false);
		Assert.Equal(0, Time.timeScale);
		Host.Focus(true);
		Assert.Equal(1, Time.timeScale);
		// This restart comes without Host.Quit, so only what the focus loss saved is restored.
		Play.Restart();
		Assert.Equal(10, Player.GetResourceCount("Gold"));

		Player.AddResource("Gold", 10);
		Later(29);
		Play.Restart();
		// 29 seconds is under the 30-second save timer, so the second 10 gold was never saved.
		Assert.Equal(10, Player.GetResourceCount("Gold"));
		Player.AddResource("Gold", 10);
		Later(31);
		Play.Restart();
		// The restart above restored 10 gold and 10 more were added; 31 seconds lets the timer
		// save the 20.
		Assert.Equal(20, Player.GetResourceCount("Gold"));

		Play.Tap("Pin M1");
		Play.Tap("startButton");
		// Starting a mission saves at once, with no wait or quit.
		Play.Restart();
		Assert.Equal("M1", Game.currentMission.id);
		Play.NoErrors();
	}

	[Fact]
	public void TimeAwayRefillsEnergyShortensRaidsAndCooldownsAndGivesMissionExp()
	{
		Play.NewGame();
		Heroes("Hopping Crow", "Novisse");
		Game.partyManager.AddMember(0);
		M1.canRaid = true;
		RaidManager.Instance.AddRaid(EnemyFactory.Instance.missions[1], Game.partyManager.memberBench.GetRange(1, 1));
		float raid = EnemyFactory.Instance.missions[1].raidTimer.GetRemainingTime();
		Play.Tap("Pin M1");
		Play.Tap("startButton");
		Play.Wait(1);
		Host.Quit();
		Away(300);
		Play.Restart();
		// The seconds away as measured at start. Away moved the log time back 300, and the range
		// leaves slack.
		float away = SaveManager.Instance.logTime;
		Assert.InRange(away, 290, 301);
		// One energy per 120 seconds: 300 seconds away gives 2, so 45 becomes 47.
		Assert.Equal(47, Player.GetResourceCount("Energy"));
		// What is left of the current two-minute tick. With 300 seconds away, 300 % 120 = 60,
		// which leaves 60 seconds, with 3 seconds of slack.
		Assert.InRange(Player.energyTimer.GetRemainingTime(), 120 - away % 120 - 3, 120 - away % 120);
		Assert.InRange(EnemyFactory.Instance.missions[1].raidTimer.GetRemainingTime(), raid - away - 5, raid - away);
		Assert.InRange(M1.cooldownTimer.GetRemainingTime(), 360 - away - 5, 360 - away);
		Assert.True(M1.canRaid);
		// Mission exp earned while away shows up as boost exp.
		Assert.True(Player.boostExp > 0);
		Assert.Equal(HeroPlacement.RAID, Game.partyManager.memberBench[1].placement);

		// Energy comes back up to 50 only; a cooldown that ran out while away is over.
		Host.Quit();
		Away(3600);
		Play.Restart();
		// 3600 seconds would give 30 energy, but it stops at the cap of 50.
		Assert.Equal(50, Player.GetResourceCount("Energy"));
		// One frame lets the full-energy timer go away.
		Play.Wait(0.1f);
		Assert.Null(Player.energyTimer);
		// 3900 seconds away is more than M1's 360-second cooldown.
		Assert.Null(M1.cooldownTimer);
		Play.NoErrors();
	}

	[Fact]
	public void SignedInSavesUploadEveryThirtySecondsAndAnotherDeviceDownloadsThem()
	{
		// A fresh server folder per run. The finally block clears the variables so later tests run
		// without a server or a sign-in user.
		var server = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("GAME_SAVE_SERVER_DIR", server);
		Environment.SetEnvironmentVariable("GAME_FB_USER", "fb-ann");
		try
		{
			Play.NewGame("phone");
			Player.AddResource("Gold", 77);
			Later(31);
			// Even after the 30-second timer, nothing is uploaded before sign-in.
			Assert.False(Directory.Exists(Path.Combine(server, "files")));	// not signed in: nothing uploaded
			Play.Tap("facebookButton");
			Assert.Contains("FbConnectPanel(Clone)/messageLabel: Connect to save your progress online.", Play.Screen);
			Play.Tap("connectButton");
			Assert.Contains("label: Logging in...", Play.Screen);
			// 3.5 seconds lets the sign-in finish.
			Play.Wait(3.5f);
			Assert.True(FacebookHelper.Instance.IsLoggedIn());
			Play.Tap("cancelButton");
			Play.Tap("Pin M1");
			Play.Tap("startButton");
			Host.Quit();
			Play.Restart("phone");	// signed in again at start
			Later(31);
			// The upload path holds the device id.
			Assert.True(File.Exists(Path.Combine(server, "files", "phone", "player_server.sav", "data_phone")));

			// A new data folder as another device, but the server variable still points to the
			// phone's upload.
			Play.NewGame("tablet");
			Assert.Equal(0, Player.GetResourceCount("Gold"));
			Play.Tap("facebookButton");
			Play.Tap("connectButton");
			Play.Wait(3.5f);
			Assert.Contains("messageLabel: A save from another device was found. Load it?", Play.Screen);
			Play.Tap("confirmButton");
			Play.Wait(0.5f);
			Assert.Equal("phone", Game.userName);
			Assert.Equal(77, Player.GetResourceCount("Gold"));
			Assert.Equal("M1", Game.currentMission.id);
			Assert.False(SaveManager.Instance.blockSynch);
			Assert.Contains("goldValue: 77", Play.Screen);
			Play.NoErrors();
		}
		finally
		{
			Environment.SetEnvironmentVariable("GAME_SAVE_SERVER_DIR", null);
			Environment.SetEnvironmentVariable("GAME_FB_USER", null);
		}
	}

	[Fact]
	public void AnotherDeviceAsksToSynchNoConnectionBringsBackTheMapAndALoadKeepsOneCopyOfEachRaidAndAFinishedOneUntilItsPin()
	{
		Play.NewGame("phone");
		Player.AddResource("Gold", 5);
		Play.Hero("Hopping Crow");
		RaidManager.Instance.AddRaid(M1, Game.partyManager.memberBench.GetRange(0, 1));
		Later(10);
		Host.Quit();
		Play.Restart("phone");
		// The same device id brings no synch prompt, while another device id on the same data
		// folder does (next lines).
		Assert.DoesNotContain("SynchSaveDialog", Play.Screen);
		Play.Restart("tablet");
		Assert.Contains("SynchSaveDialog", Play.Screen);
		Play.Tap("cancelButton");
		Assert.DoesNotContain("SynchSaveDialog", Play.Screen);
		// Cancelling keeps the local save.
		Assert.Equal(5, Player.GetResourceCount("Gold"));

		Environment.SetEnvironmentVariable("GAME_OFFLINE", "1");
		try
		{
			Play.Tap("facebookButton");
			Play.Tap("connectButton");
			Play.Wait(3.5f);
			Assert.Contains("messageLabel: Cannot connect to the server.", Play.Screen);
			Play.Tap("confirmButton");
			Play.Tap("Pin M1");
			// After the failed connection is dismissed, the map still works.
			Assert.Contains("MissionsPanel", Play.Screen);
			Assert.False(FacebookHelper.Instance.IsLoggedIn());
		}
		finally { Environment.SetEnvironmentVariable("GAME_OFFLINE", null); }

		Play.Tap("closeButton");
		Play.Tap("facebookButton");
		Play.Tap("connectButton");
		Play.Wait(3.5f);
		Play.Tap("confirmButton");
		Play.Wait(0.5f);
		// Loading the other device's save, which holds the same raid, leaves one copy rather than
		// two.
		Assert.Single(RaidManager.Instance.raids);
		Host.Quit();
		Play.Restart("tablet");
		// Runs the clock past the raid's end; the restart after it shows the finished raid kept
		// until its pin is tapped.
		Later(M1.raidTimer.GetRemainingTime() + 1);
		Host.Quit();
		Play.Restart("tablet");
		Play.Tap("Pin M1");
		Assert.Contains("RewardsPanel(Clone)/titleLabel: Mission Complete", Play.Screen);
		// The 5 gold from before plus the mission's 50.
		Assert.Equal(55, Player.GetResourceCount("Gold"));
		Assert.Empty(RaidManager.Instance.raids);
		Play.NoErrors();
	}

	[Fact]
	public void EnergyComesBackEveryTwoMinutesAndTheTooltipTellsWhen()
	{
		Play.NewGame();
		var bar = UnityEngine.Object.FindObjectOfType<EnergyBar>().gameObject;
		UIEventListener.Get(bar).onPress(bar, true);
		// The tooltip shows only while the bar is pressed and hides a frame after release.
		Assert.Contains("Energy is full.", Play.Screen);
		Assert.Contains("1 energy every 2 minutes", Play.Screen);
		UIEventListener.Get(bar).onPress(bar, false);
		Play.Wait(0.1f);
		Assert.DoesNotContain("Energy is full.", Play.Screen);

		Play.Tap("Pin M1");
		Play.Tap("startButton");
		Assert.Contains("energyText: x45", Play.Screen);
		Later(119);
		// 119 seconds is short of one 120-second tick.
		Assert.Contains("energyText: x45", Play.Screen);
		Later(2);
		Assert.Contains("energyText: x46", Play.Screen);
		UIEventListener.Get(bar).onPress(bar, true);
		Play.Wait(0.1f);
		Assert.Contains("Next in: 00:01:59", Play.Screen);
		// At 46 of 50, four units are missing. The next comes in 119 seconds and the other three
		// take 360 more: 479 seconds, which is 7:59.
		Assert.Contains("Full in: 00:07:59", Play.Screen);
		Play.NoErrors();
	}
}
