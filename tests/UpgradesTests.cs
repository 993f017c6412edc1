/*
 * Each test opens the Upgrades scene from the Splash through the main menu's Upgrades button, then
 * clicks upgrade buttons and checks the gold, the saved stats and each button's state. The checks
 * are made on the shown screen and, after Restart, on the data read back from the save.
 */
using UnityEngine;
using Xunit;

public class UpgradesTests : Play {
	public UpgradesTests() {
		Run("wait 5.1", "click Upgrades", "wait 0.1");
	}

	[Fact]
	public void TheStatsAreShown() {
		string screen = Run("show");
		foreach (string stat in new[] { "GOLD: 20", "10 MAX", "1/sec", "0/10", "ARMY: 5", "CASTLE: 10", "KING: 100" })
			Assert.Contains(stat, screen);
	}

	[Fact]
	public void EachKindOfUpgradeIsBoughtWithGold() {
		// Enough gold to buy each kind of upgrade once.
		PlayerData.Instance.gold = 200;
		string screen = Run("click UpgradeCastle", "click UpgradeArmySize", "click UpgradeResourceCapacity", "click UpgradeResourceSpeed",
			"click UpgradeResourceStart", "click UpgradeKingHealth", "click UpgradeSpell", "show");
		Restart();
		PlayerData saved = PlayerData.Instance;
		// The prices in click order sum to 95, leaving 105.
		Assert.Equal(200 - 10 - 15 - 10 - 20 - 10 - 10 - 20, saved.gold);
		// Each stat rises one step: castle 10 to 15, army 5 to 6, capacity 10 to 15, speed 1 to
		// 1.5, start 0 to 5, king 100 to 125.
		Assert.Equal(new object[] { 15, 6, 15f, 1.5f, 5f, 125f }, new object[] { saved.castleHealth, saved.armySize, saved.resources, saved.resourceRecharge, saved.resourceStart, saved.kingHealth });
		Assert.Equal(new[] { "Fireball" }, saved.spells);
		Assert.Equal(2, saved.upgradeLevels["UpgradeCastle"]);
		Assert.Contains("GOLD: 105", screen);
		Assert.Contains("CASTLE: 15", screen);
		// The castle's next level costs 20, shown yellow while it is affordable.
		Assert.Contains("button UpgradeCastle | 20 [yellow]", screen);
		// An owned spell shows no price and can't be clicked again.
		Assert.Contains("button UpgradeSpell (not interactable) | -", screen);
		Assert.Contains("UpgradeSpell is not interactable", Run("click UpgradeSpell"));
		Assert.Equal(105, PlayerData.Instance.gold);
	}

	[Fact]
	public void AnUpgradeTheGoldFallsShortOfCanNotBeClicked() {
		// One gold short of the army-size price of 15.
		PlayerData.Instance.gold = 14;
		Assert.Contains("button UpgradeArmySize (not interactable) | 15 [red]", Run("wait 0.1", "show"));
		Assert.Contains("UpgradeArmySize is not interactable", Run("click UpgradeArmySize"));
		Assert.Equal(5, PlayerData.Instance.armySize);
	}

	[Fact]
	public void StartResourcesAreClampedToTheCapacity() {
		PlayerData.Instance.gold = 200;
		// Two buys take the start from 0 to 5 to 10, reaching the capacity of 10, so a third is
		// refused.
		Run("click UpgradeResourceStart", "click UpgradeResourceStart");
		Assert.Equal(10f, PlayerData.Instance.resourceStart);
		Assert.Contains("UpgradeResourceStart is not interactable", Run("click UpgradeResourceStart"));
		// From 8, a buy is clamped to 10 instead of rising by the full 5.
		PlayerData.Instance.resourceStart = 8;
		Run("wait 0.1", "click UpgradeResourceStart");
		Assert.Equal(10f, PlayerData.Instance.resourceStart);
	}

	[Fact]
	public void QuitAndPlayLeaveWithAClick() {
		// Quit plays a click and returns to the main menu at level 1.
		Assert.Contains("sounds: Click", Run("click Quit", "wait 0.1", "show"));
		Assert.Equal(1, Application.loadedLevel);
		Run("click Upgrades", "wait 0.1", "click Play", "wait 0.1");
		Assert.Equal(2, Application.loadedLevel);
	}
}
