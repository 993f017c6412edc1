/*
 * Checks the splash and main menu through the host: the five-second splash delay and landscape
 * lock, the saved king name, panel toggles, the upgrades dot, and leaving to the Game (level 2)
 * and Upgrades (level 3) scenes with their analytics lines.
 */
using UnityEngine;
using Xunit;

public class MenuTests : Play {
	[Fact]
	public void TheSplashWaitsFiveSecondsThenLoadsTheMainMenuInLandscape() {
		// At 4.9 s the Splash is still level 0; another 0.2 s crosses the five-second mark.
		Run("wait 4.9");
		Assert.Equal(0, Application.loadedLevel);
		Assert.Contains("== MainMenu", Run("wait 0.2", "show"));
		Assert.True(Screen.autorotateToLandscapeLeft && Screen.autorotateToLandscapeRight);
		Assert.False(Screen.autorotateToPortrait || Screen.autorotateToPortraitUpsideDown);
	}

	[Fact]
	public void TheMainMenuOpensWithItsPanelsHiddenAndTheSavedKingName() {
		// With no save, the default name William is shown.
		Assert.Contains("KingName: [William]", Run("wait 5.1", "show"));
		PlayerData.Instance.kingName = "Arthur";
		PlayerData.Instance.Save();
		Restart();
		// Going to Upgrades and quitting back reloads the menu, which must show both panels
		// hidden.
		string screen = Run("click Upgrades", "click Quit", "wait 0.1", "show");
		Assert.Contains("KingName: [Arthur]", screen);
		Assert.Contains("UpgradesPanel hidden, FeedbackPanel hidden", screen);
	}

	[Fact]
	public void NamingTheKingIsSaved() {
		Assert.Contains("Analytics onNameKing {name: Arthur}", Run("wait 5.1", "type KingName Arthur"));
		Restart();
		Assert.Equal("Arthur", PlayerData.Instance.kingName);
	}

	[Fact]
	public void TheFeedbackButtonShowsAndHidesItsPanel() {
		Assert.Contains("FeedbackPanel shown", Run("wait 5.1", "click Feedback", "show"));
		Assert.Contains("FeedbackPanel hidden", Run("click Feedback", "show"));
	}

	[Fact]
	public void TheUpgradesDotShowsWhileTheSavedGoldBuysAnUpgrade() {
		Assert.Contains("UpgradesDot shown", Run("wait 5.1", "show"));
		// Nine gold can't buy the cheapest upgrade at 10, so the dot hides on the next frame; the
		// default 20 can.
		PlayerData.Instance.gold = 9;
		Assert.Contains("UpgradesDot hidden", Run("wait 0.1", "show"));
	}

	[Fact]
	public void PlayAndUpgradesLeaveTheMainMenu() {
		Assert.Contains("Analytics onClickConquest {sender: MainMenu, kingNum: 0}", Run("wait 5.1", "click Play", "wait 0.1"));
		Assert.Equal(2, Application.loadedLevel);
		// Starts the program again at the Splash, for the second path out of the menu.
		Host.Start();
		Assert.Contains("Analytics onClickUpgrades {sender: MainMenu}", Run("wait 5.1", "click Upgrades"));
		Assert.Equal(3, Application.loadedLevel);
	}
}
