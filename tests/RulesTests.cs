/*
 * Checks game rules outside the scenes, on a fresh save without starting the host: the save round
 * trip, upgrade pricing and purchase, one-time upgrades, Roman numerals and cooldown timing.
 */
using UnityEngine;
using Xunit;

public class RulesTests : Saved {
	[Fact]
	public void PlayerDataIsSavedAndReadBackAfterARestart() {
		PlayerData.Instance.kingName = "Arthur";
		PlayerData.Instance.gold = 7;
		PlayerData.Instance.upgradeLevels["UpgradeCastle"] = 3;
		PlayerData.Instance.spells.Add("Fireball");
		PlayerData.Instance.Save();
		Restart();
		Assert.Equal("Arthur", PlayerData.Instance.kingName);
		Assert.Equal(7, PlayerData.Instance.gold);
		Assert.Equal(3, PlayerData.Instance.upgradeLevels["UpgradeCastle"]);
		Assert.Equal(new[] { "Fireball" }, PlayerData.Instance.spells);
	}

	[Fact]
	public void AnUpgradeIsPricedByLevelAndBoughtOnlyWithEnoughGold() {
		UpgradeCastle castle = new GameObject("UpgradeCastle").AddComponent<UpgradeCastle>();
		castle.level = 2;
		castle.interestRate = 1.5f;
		// At level 2 with rate 1.5 the price is 30, one more than the 29 gold set next.
		Assert.Equal(30, castle.Gold);
		PlayerData.Instance.gold = 29;
		Assert.False(castle.CanPurchase());
		// With too little gold the purchase changes neither gold, health nor level.
		castle.Purchase();
		Assert.Equal(29, PlayerData.Instance.gold);
		Assert.Equal(10, PlayerData.Instance.castleHealth);
		Assert.Equal(2, castle.level);

		PlayerData.Instance.gold = 35;
		Assert.True(castle.CanPurchase());
		// 35 minus 30 leaves 5, castle health goes from 10 to 20, and the level goes up to 3.
		castle.Purchase();
		Assert.Equal(5, PlayerData.Instance.gold);
		Assert.Equal(20, PlayerData.Instance.castleHealth);
		Assert.Equal(3, castle.level);
		Restart();
		Assert.Equal(3, PlayerData.Instance.upgradeLevels["UpgradeCastle"]);
	}

	[Fact]
	public void AOneTimeUpgradeCostsItsBaseAndIsBoughtOnce() {
		UpgradeSpell spell = new GameObject("UpgradeSpell").AddComponent<UpgradeSpell>();
		// Level -1 makes the upgrade one-time: it costs 10 and can't be bought twice.
		spell.level = -1;
		spell.spell = new GameObject("Fireball").AddComponent<Spell>();
		Assert.Equal(10, spell.Gold);
		spell.Purchase();
		Assert.False(spell.CanPurchase());
		// The default 20 gold minus the price of 10.
		Assert.Equal(10, PlayerData.Instance.gold);
		Assert.Equal(new[] { "Fireball" }, PlayerData.Instance.spells);
	}

	[Fact]
	public void RomanNumerals() {
		Assert.Equal("II", Util.ToRoman(2));
		Assert.Equal("IV", Util.ToRoman(4));
		Assert.Equal("XIV", Util.ToRoman(14));
		Assert.Equal("MCMXCIX", Util.ToRoman(1999));
	}

	[Fact]
	public void ACooldownIsReadyOnceItsTimeHasRunOut() {
		Cooldown cooldown = new GameObject("Lane").AddComponent<Cooldown>();
		cooldown.cooldown = 0.5f;
		Assert.True(cooldown.IsReady);
		cooldown.DoCooldown();
		// The 0.5 s cooldown is still running after 14 engine frames and has ended by the 16th.
		for (int i = 0; i < 14; i++)
			Engine.Frame();
		Assert.False(cooldown.IsReady);
		Engine.Frame();
		Engine.Frame();
		Assert.True(cooldown.IsReady);
	}
}
