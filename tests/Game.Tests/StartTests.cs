using Xunit;

public class StartTests
{
	[Fact]
	public void TitleLoadsTheMainSceneWithDataAndTheMap()
	{
		Play.NewGame();
		Assert.True(Play.Game.started);
		Assert.NotEmpty(EnemyFactory.Instance.missions);
		Play.Tap("Pin M1");
		Assert.Contains("MissionsPanel", Play.Screen);
		Play.NoErrors();
	}
}
