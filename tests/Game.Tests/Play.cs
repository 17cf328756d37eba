using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using StandIn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as the example does, on a fresh data folder, and taps through it.</summary>
public static class Play
{
	public static string dataDir;

	/// <summary>A new install: empty save folder, the title scene, then the main scene.</summary>
	public static void NewGame(string deviceId = "test-device")
	{
		dataDir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Restart(deviceId);
	}

	/// <summary>Starts again on the same save folder (Host.Quit() first saves as on exit).</summary>
	public static void Restart(string deviceId = "test-device")
	{
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
		Environment.SetEnvironmentVariable("GAME_DEVICE_ID", deviceId);
		Host.Reset();
		ResetStatics();
		Scenes.Start();
	}

	static Dictionary<FieldInfo, object> statics;

	/// <summary>A start is a new process: the game's static fields (battleMode, MathUtil's bonuses...) get their first values back.</summary>
	static void ResetStatics()
	{
		var fields = typeof(GameManager).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters)
			.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			.Where(f => !f.IsLiteral && !f.IsInitOnly);
		if(statics == null)
			statics = fields.ToDictionary(f => f, f => f.GetValue(null));
		foreach(var pair in statics)
			pair.Key.SetValue(null, pair.Value);
	}

	public static GameManager Game { get { return GameManager.Instance; } }

	/// <summary>Moves the wall clock the game's unscaled timers read (GameManager.realtimeSinceStartup) on.</summary>
	public static void MoveClock(double seconds)
	{
		FieldInfo start = typeof(GameManager).GetField("gameStartTime", BindingFlags.NonPublic | BindingFlags.Instance);
		start.SetValue(Game, ((DateTime)start.GetValue(Game)).AddSeconds(-seconds));
	}

	public static void Give(string id, int count = 1)
	{
		for(int i = 0; i < count; i++)
			Game.playerManager.AddItem(ItemFactory.Instance.GetItem(id));
	}

	public static PartyMember Hero(string name)
	{
		PartyMember hero = PartyFactory.Instance.GetPartyMember(name);
		Game.partyManager.AddMemberToBench(hero);
		return hero;
	}

	public static void Tap(string name) { Assert.True(Host.Tap(name), "nothing active named " + name + "\n" + Host.Dump()); }

	public static void Wait(float seconds) { Host.Run(seconds); }

	/// <summary>Runs frames until done or the seconds have passed; tells whether it is done.</summary>
	public static bool WaitFor(Func<bool> done, float seconds)
	{
		for(float t = 0; t < seconds && !done(); t += Host.FrameTime)
			Host.Frame();
		return done();
	}

	public static string Screen { get { return Host.Dump(); } }

	/// <summary>Caught exceptions and logged errors so far (the engine logs them and goes on, as Unity does).</summary>
	public static void NoErrors() { Assert.True(Host.errors.Count == 0, string.Join("\n", Host.errors)); }
}
