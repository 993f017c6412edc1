/*
 * Plays the Game scene through the host's text commands and checks it against the saved data and
 * the player's input. Each test starts from an empty save, reaches the scene with Conquest, and
 * drives it with waits, keys, clicks and taps through Run. It then asserts on the printed screen
 * and sound lines, and on scene objects reached through the PlayerHuman, PlayerAI and World
 * singletons.
 */
using System;
using System.Linq;
using DarkTonic.MasterAudio;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class GameTests : Play {
	/// <summary>
	/// Returns the first live object of type T that matches, or null when none does; the tests pass
	/// the result to Assert.True or Assert.False, which uses Unity's object-to-bool check for
	/// whether it exists.
	/// </summary>
	static T Find<T>(Func<T, bool> match) where T : Object {
		return Object.FindObjectsOfType<T>().FirstOrDefault(match);
	}

	[Fact]
	public void AConquestStartsFromTheSavedData() {
		// Every saved value differs from its default, so each one can be traced to the stat it
		// sets in the scene.
		PlayerData data = PlayerData.Instance;
		data.resourceStart = 5;
		data.resources = 15;
		data.resourceRecharge = 1.5f;
		data.armySize = 7;
		data.castleHealth = 12;
		data.kingHealth = 150;
		data.greatestDistance = 120;
		data.spells.Add("Fireball");
		data.musicOn = false;
		data.sfxOn = false;
		data.Save();
		// Drops the cached PlayerData so the game reads these values back from the saved file.
		Restart();
		Conquest();
		// Resources begin at resourceStart 5 and charge only a little during Conquest's short
		// final wait, hence the upper bound of 5.5.
		Assert.InRange(Player.resources, 5, 5.5f);
		// The boxed values must match in type, so resource, charge and king values are floats and
		// army and castle values are ints.
		Assert.Equal(new object[] { 15f, 1.5f, 7, 12, 150f }, new object[] { Player.resourcesMax, Player.resourceChargeRate, Player.armyMax, Player.castleHealth, Player.king.GetComponent<Health>().healthMax });
		Assert.Equal("Fireball", Player.spells.Single().name);
		Assert.Equal(120, GameObject.FindObjectsOfType<Transform>().Single(t => t.name == "Flag(Clone)").position.x);
		Assert.Equal(new Vector3(100, 0, 0), Player.transform.position);
		Assert.Equal(new Vector3(100, 0, 0), PlayerAI.Instance.transform.position);
		// The camera sits about 6 ahead of the player at x 100; the last argument compares to one
		// decimal place.
		Assert.Equal(106, Camera.main.transform.position.x, 1);
		Assert.NotNull(World.Instance.GetTileAtPosition(new Vector3(160, 0, 0)));
		Assert.True(MasterAudio.playlistMuted);
		// Escape opens the pause screen, whose toggles mirror the saved music and SFX settings.
		string paused = Run("key Escape", "show");
		Assert.Contains("toggle Music: off", paused);
		Assert.Contains("toggle SFX: off", paused);
		Assert.DoesNotContain("Click", paused);
	}

	[Fact]
	public void TheHudFollowsTheGame() {
		string screen = Conquest() + Run("show");
		// A fresh save gives 0 of 10 resources, an army of 5, 20 gold and no distance.
		foreach (string text in new[] { "RESOURCES: 0/10", "ARMY: 0/5", "KING: 100/100 CASTLE: 10/10", "GOLD: 20", "Distance: 0.0", "Best: 0" })
			Assert.Contains(text, screen);
		// Five seconds at 1/s charge 5 resources, Alpha1 spends them on a 5-cost Knight, and
		// BackQuote shows the extra figures in brackets.
		screen = Run("wait 5", "key Alpha1", "key BackQuote", "show");
		Assert.Contains("RESOURCES: 0/10 (1.00) (5)", screen);
		Assert.Contains("ARMY: 1/5", screen);
		Assert.Contains("GOLD: 20 (0) (0 g/s)", screen);
		// With the king gone, the KING part of that HUD line is left blank.
		Object.Destroy(Player.king);
		Assert.Contains("KingCastle:  CASTLE: 10/10\n", Run("wait 1", "show"));
	}

	[Fact]
	public void AUnitIsSpawnedInALaneByItsKeyOrButton() {
		Conquest();
		Run("wait 5");
		Assert.Contains("button Lane(Clone) | Knight | 5 [cyan]", Run("show"));
		// Alpha3 spawns in the third lane, so the unit's z must match spawns[2].
		Run("key Alpha3");
		Unit knight = Player.army.Single();
		Assert.Equal(Player.spawns[2].transform.position.z, knight.transform.position.z, 2);
		Assert.InRange(Player.resources, 0, 0.5f);
		// After the spend the lane button turns non-interactable and its cost turns red.
		Assert.Contains("button Lane(Clone) (not interactable) | Knight | 5 [red]", Run("wait 0.1", "show"));
		Run("wait 5", "key Alpha3");
		Assert.Equal(2, Player.army.Count);
		Run("wait 5", "click Lane 1");
		Assert.Equal(3, Player.army.Count);
		Assert.Equal(Player.spawns[0].transform.position.z, Player.army.Last().transform.position.z, 2);
		Player.armyMax++;
		// The lane's random offset is limited to ±0.25 in z, which bounds the check below.
		Player.spawns[0].randomOffset = new Vector3(0, 0, 0.25f);
		Run("wait 5", "click Lane 1");
		Assert.InRange(Player.army.Last().transform.position.z - Player.spawns[0].transform.position.z, -0.25f, 0.25f);
	}

	[Fact]
	public void TheUnitTypeIsChosenByItsKeyOrButton() {
		Conquest();
		Run("key W");
		Assert.Equal("Pikeman", Player.spawnUnit.name);
		// Pikeman starts unaffordable, so its lane button is greyed.
		Assert.Contains("button Lane(Clone) (not interactable) | Pikeman", Run("wait 0.1", "show"));
		Run("click UnitType 1");
		Assert.Equal("Knight", Player.spawnUnit.name);
	}

	[Fact]
	public void ABoughtSpellIsSelectedAndCastOnTheGround() {
		// The spell must be owned before the scene loads for its button to exist.
		PlayerData.Instance.spells.Add("Fireball");
		Conquest();
		Run("key Z");
		Assert.Equal("Fireball", Player.Spell.name);
		Assert.Contains("button SpellType(Clone) (not interactable) | Fireball [cyan] | 5 [red] | (Z)", Run("wait 0.1", "show"));
		Assert.False(Find<Transform>(t => t.name == "FireballIndicator(Clone)"));
		// Pressing Z again clears the selection.
		Run("key Z");
		Assert.Null(Player.Spell);
		// Six seconds give 6 resources, enough for the 5-cost spell, so it can now be selected and
		// its ground indicator appears.
		Run("wait 6", "click SpellType");
		Assert.True(Find<Transform>(t => t.name == "FireballIndicator(Clone)"));
		Run("tap 4 -2");
		// 6 resources minus the cost of 5 leaves 1.
		Assert.Equal(1, Player.resources, 0);
		Assert.Null(Player.Spell);
		Vector3 effect = Find<SoundEffect>(e => true).transform.position;
		Assert.Equal(4, effect.x, 1);
		Assert.Equal(-2, effect.z, 1);
		Assert.Contains("sounds: Fireball", Run("wait 0.1", "show"));
		// The effect object is removed within two seconds.
		Run("wait 2");
		Assert.Null(Find<SoundEffect>(e => true));
	}

	[Fact]
	public void AClickOnACoinRunsItsClickable() {
		Conquest();
		// Picks a coin near the start, below x 60.
		Coin coin = Find<Coin>(c => c.transform.position.x < 60);
		Vector3 at = coin.transform.position;
		Run("tap " + at.x + " " + at.z);
		// Starting gold 20 plus this coin's 1.
		Assert.Equal(21, PlayerData.Instance.gold);
		Assert.False(coin);
		Assert.Contains("Coin Collect", Run("show"));
	}

	[Fact]
	public void UnitsBattleAndTheDeadDropOntoTheirTile() {
		Conquest();
		string screens = "";
		// Eight rounds of 5 s each spawn a unit in lanes 1, 2 and 3 in turn, so the two armies
		// meet; every round's output is kept for the sound checks.
		for (int i = 0; i < 8; i++)
			screens += Run("wait 5", "key Alpha" + (i % 3 + 1), "show");
		Unit dead = Unit.units.First(u => u.gameObject.layer == LayerMask.NameToLayer("Dead"));
		Assert.False(dead.enabled);
		Assert.Equal("Die", dead.GetComponentInChildren<Animator>().state);
		// A dead unit is reparented to the tile under it.
		Assert.Equal(World.Instance.GetTileAtPosition(dead.transform.position).transform, dead.transform.parent);
		foreach (string sound in new[] { "Sword", "Bow", "Arrow", "Die" })
			Assert.Contains(sound, screens);
		Assert.Matches("Player Knight\\(Clone\\) .* -> (Goblin|Archer)", screens);
	}

	[Fact]
	public void ThePlayerAdvancesBehindItsArmyAndTheWorldWithIt() {
		// The saved best distance places milestones ahead of the start; the light at x 100 turns
		// from white to cyan.
		PlayerData.Instance.greatestDistance = 190;
		Conquest();
		Light milestone = Find<Light>(l => l.transform.position.x == 100);
		Assert.Equal(Color.white, milestone.color);
		for (int i = 0; i < 6; i++)
			Run("key Alpha" + (i % 3 + 1), "wait 5");
		float x = Player.transform.position.x;
		Assert.InRange(x, 105, 200);
		Assert.InRange(Camera.main.transform.position.x - x, 5, 6.5f);
		Assert.Equal(Color.cyan, milestone.color);
		// Tiles are built about 60 ahead of the player and removed 60 behind.
		Assert.NotNull(World.Instance.GetTileAtPosition(new Vector3(x + 60, 0, 0)));
		Assert.Null(World.Instance.GetTileAtPosition(new Vector3(x - 60, 0, 0)));
	}

	[Fact]
	public void TheAiSpawnsItsUnitsInItsLanes() {
		Conquest();
		Run("wait 15");
		Unit enemy = PlayerAI.Instance.army.First();
		Assert.Equal("Enemy", enemy.tag);
		Assert.Equal(PlayerAI.Instance, enemy.Player);
		// The AI's recorded spending equals the cost of the units it has spawned.
		Assert.Equal(PlayerAI.Instance.resourcesSpent, PlayerAI.Instance.army.Sum(u => u.resourceCost));
		string screen = Run("key BackQuote", "show");
		Assert.Contains("gui: RESOURCES: ", screen);
		Assert.Contains("gui: CHARGE: 0.50/s", screen);
		Assert.Contains("gui: ARMY: " + PlayerAI.Instance.army.Count, screen);
	}
}
