/*
 * Checks startup and data reading. It covers the title scene fading into the main scene, which
 * registers the device with the save server and shows the map. It also covers CSV rows keeping an
 * empty last field, decimals read the same under a comma-decimal culture, and a local save
 * restored while the save server is unreachable.
 */
using System;
using System.Globalization;
using System.IO;
using StandIn;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void TitleFadesInThenTheMainSceneLoadsDataRegistersAndShowsTheMap()
	{
		Play.NewGame();
		Host.Reset();
		// NewGame already ran both scenes, so a reset followed by the title scene alone lets the
		// fade be watched from its start.
		Host.LoadScene(Scenes.Title);
		Play.Wait(0.3f);
		var title = UnityEngine.Object.FindObjectOfType<TitleScene>();
		// 0.3 seconds in, the logo is only partly faded in.
		Assert.InRange(title.logoText0.color.a, 0.1f, 0.9f);
		Play.Wait(1.8f);
		Assert.Null(UnityEngine.Object.FindObjectOfType<TitleScene>());
		Assert.True(Play.Game.started);

		Assert.Equal("test-device", PlayerPrefs.GetString("IncRpg_username"));
		// The users line starts with the device id twice; its third field is the log time that
		// SaveTests moves back.
		Assert.StartsWith("test-device\ttest-device\t", File.ReadAllText(Path.Combine(Play.dataDir, "save_server", "users.txt")));
		Assert.True(Play.Game.viewManager.map.gameObject.activeInHierarchy);
		Assert.Contains("energyText: x50", Play.Screen);
		Assert.DoesNotContain("Boss Battle", Play.Screen);
		Play.Tap("Pin M1");
		Assert.Contains("MissionsPanel", Play.Screen);
		Assert.Contains("descriptionLabel: Clear the forest road.", Play.Screen);
		// M1's energy cost, the 5 that takes full energy to 45.
		Assert.Contains("energyLabel: 5", Play.Screen);
		Play.NoErrors();
	}

	[Fact]
	public void CsvRowsKeepAnEmptyLastFieldAndDecimalsReadTheSameWhereACommaIsTheDecimalSeparator()
	{
		var row = new CsvHandler.CsvRow();
		Assert.True(new CsvHandler.CsvAssetReader("a,,\n").ReadRow(row));
		// Three fields, with the trailing empty one kept.
		Assert.Equal(new object[] { "a", "", "" }, row.ToArray());

		var culture = CultureInfo.CurrentCulture;
		var comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
		comma.NumberFormat.NumberDecimalSeparator = ",";
		comma.NumberFormat.NumberGroupSeparator = ".";
		// The comma culture is current only during the load, and the finally block puts the old
		// culture back even if the load throws.
		CultureInfo.CurrentCulture = comma;
		try { Play.NewGame(); }
		finally { CultureInfo.CurrentCulture = culture; }
		Assert.Equal(0.3f, EnemyFactory.Instance.stages[0].hpPercentage[0]);
		Assert.Equal(2.5f, PartyFactory.Instance.GetPartyMember("Novisse").attackSpeed);
		Assert.Equal(0.5f, ((Equipment)ItemFactory.Instance.GetItem("EQUIP_RING")).bonus["Tap"]);
		Play.NoErrors();
	}

	[Fact]
	public void WithoutTheSaveServerTheLocalSaveIsStillRestored()
	{
		Play.NewGame();
		Play.Game.playerManager.AddResource("Gold", 42);
		Host.Quit();
		Environment.SetEnvironmentVariable("GAME_OFFLINE", "1");
		try { Play.Restart(); }
		finally { Environment.SetEnvironmentVariable("GAME_OFFLINE", null); }
		Assert.Contains("goldValue: 42", Play.Screen);
		// Offline, there is no sign-in and no synch prompt, yet the local gold is restored.
		Assert.False(SaveManager.Instance.logged);
		Assert.DoesNotContain("SynchSaveDialog", Play.Screen);
		Assert.True(Play.Game.viewManager.map.gameObject.activeInHierarchy);
		Play.NoErrors();
	}
}
