/*
 * Checks the conquest as a whole: pickups along the road, castle breaches, game over and what it
 * saves, the distance record, the pause menu, settings that survive a restart, and Lifetime's
 * three kinds of expiry. Reach moves the player to an x and runs a frame so that triggers fire.
 * Ahead walks the player forward until World has laid a tile holding a match. Each test calls
 * Conquest itself, so some first set PlayerData values that the conquest then reads.
 */
using System.Linq;
using DarkTonic.MasterAudio;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class ConquestTests : Play {
	// The player's trigger comes over what lies at x.
	static void Reach(float x) {
		// The player is moved at once, not walked, and the 0.1 s wait lets the trigger and the
		// tile update run.
		Player.transform.position = new Vector3(x, 0, 0);
		Run("wait 0.1");
	}

	static T Ahead<T>(System.Func<T, bool> match) where T : Component {
		// The player moves on 20 at a time, up to 20 steps. A match must lie ahead of the player,
		// and null is returned after 400 units.
		for (float x = 0; x < 400; x += 20) {
			T found = Object.FindObjectsOfType<T>().FirstOrDefault(t => match(t) && t.transform.position.x > Player.transform.position.x);
			if (found)
				return found;
			Reach(Player.transform.position.x + 20);
		}
		return null;
	}

	static void KillKing() {
		// 1000 damage with no attacker is enough to kill the king.
		Player.king.GetComponent<Health>().Damage(new Health.DamageInfo(1000, null, Vector3.zero, Vector3.forward, Vector3.back, 0, 0, 0, 0));
	}

	[Fact]
	public void CoinsLanesDummiesAndUnitsOfThePlayersSideArePickedUp() {
		Conquest();
		Coin coin = Ahead<Coin>(c => true);
		Reach(coin.transform.position.x);
		// One coin brings gold to 21 and plays Coin Collect.
		Assert.Equal(21, PlayerData.Instance.gold);
		Assert.Contains("Coin Collect", Run("show"));

		Spawn lane = Ahead<Spawn>(s => s.tag == "Player");
		Reach(lane.transform.position.x);
		// The lane picked up goes first, giving four lanes and four lane buttons. After 3 s the
		// camera has widened to size 9.
		Assert.Equal(4, Player.spawns.Count);
		Assert.Equal(lane, Player.spawns[0]);
		Assert.Equal(4, Run("show").Split('\n').Count(l => l.StartsWith("button Lane(Clone)")));
		Run("wait 3");
		Assert.Equal(9, Camera.main.orthographicSize);

		UnitDummy dummy = Ahead<UnitDummy>(d => true);
		Reach(dummy.transform.position.x);
		// The dummy adds Bowman as a unit type, with a button for key E, and a Bowman unit joins
		// the army.
		Assert.Equal("Bowman", Player.units.Last().name);
		Assert.Contains(Player.army, u => u.name == "Bowman(Clone)");
		Assert.Contains("button UnitType(Clone) | Bowman | (E)", Run("show"));

		// A Player-tagged unit outside the army joins it when reached, and its Player is set.
		Unit recruit = Ahead<Unit>(u => u.tag == "Player" && !(u is UnitDummy) && !Player.army.Contains(u));
		Reach(recruit.transform.position.x);
		Assert.Contains(recruit, Player.army);
		Assert.Equal(Player, recruit.Player);
	}

	[Fact]
	public void AnEnemyBreakingThroughCostsACastleAndTheArmyOneUnit() {
		// The king's huge health leaves breaches as the only loss. Each lost castle lowers armyMax
		// by one: at 8 castles, armyMax is 3.
		PlayerData.Instance.kingHealth = 100000;
		Conquest();
		Assert.Contains("Castle Hit", Run("wait 40", "show"));
		Assert.InRange(Player.castleHealth, 1, 9);
		Assert.Equal(5 - (10 - Player.castleHealth), Player.armyMax);
		// At one castle left, the next breach ends the game.
		Player.castleHealth = 1;
		Assert.False(Player.isGameOver);
		Run("wait 30");
		Assert.True(Player.castleHealth <= 0);
		Assert.True(Player.isGameOver);
	}

	[Fact]
	public void TheGameIsOverWhenTheKingFalls() {
		Conquest();
		Run("wait 60");
		Assert.False(Health.IsAlive(Player.king));
		Assert.True(Player.isGameOver);
		Assert.Contains("GameOverPanel shown", Run("show"));
	}

	[Fact]
	public void GameOverNamesTheKingAndSavesTheDistance() {
		// kingNumber 2 names the king "II". Reaching 60 beats the record of 50, and after the
		// restart the number is 3, the record is 60 and a flag stands at x = 60.
		PlayerData.Instance.kingNumber = 2;
		PlayerData.Instance.greatestDistance = 50;
		Conquest();
		Reach(60);
		Player.army.Add(Player.units[0]);
		KillKing();
		string screen = Run("wait 2.1", "show");
		Assert.Contains("KingName: Sir William II", screen);
		Assert.Contains("GreatestDistance: 50", screen);
		Assert.Contains("NewGreatestDistance: NEW GREATEST DISTANCE!", screen);
		Assert.DoesNotContain("button Lane", screen);
		Restart();
		Assert.Equal(3, PlayerData.Instance.kingNumber);
		Assert.Equal(60, PlayerData.Instance.greatestDistance, 0);
		Assert.Equal(60, Object.FindObjectsOfType<Transform>().Single(t => t.name == "Flag(Clone)").position.x, 0);
	}

	[Fact]
	public void GameOverComesOnceOnly() {
		Conquest();
		Player.castleHealth = 1;
		// The king dies and the last castle falls, and GameOver is called once more. kingNumber
		// still ends at 1, so the game is counted over only once.
		KillKing();
		Run("wait 30");
		Player.GameOver();
		Run("wait 3");
		Restart();
		Assert.Equal(1, PlayerData.Instance.kingNumber);
	}

	[Fact]
	public void PassingTheGreatestDistanceRefillsTheResourcesAndShowsItsObjects() {
		PlayerData.Instance.greatestDistance = 2;
		Conquest();
		// With a record of 2, the record is still not passed at 5 s, but by 13 s its objects show
		// and resources are refilled to 10/10.
		Assert.Contains("NewRecord hidden", Run("wait 5", "key Alpha1", "show"));
		string screen = Run("wait 8", "show");
		Assert.Contains("NewRecord shown", screen);
		Assert.Contains("RESOURCES: 10/10", screen);
	}

	[Fact]
	public void EscapePausesAndTheGameCanBeLeft() {
		Conquest();
		// Escape toggles the pause, and timeScale is 0 while paused. Resume hides the panel, and
		// Quit loads MainMenu (1) with timeScale back at 1.
		Assert.Contains("(paused)", Run("key Escape", "show"));
		Assert.Equal(0, Time.timeScale);
		Assert.DoesNotContain("(paused)", Run("key Escape", "show"));
		Assert.Contains("PausePanel hidden", Run("key Escape", "click Resume", "show"));
		Assert.Equal(1, Time.timeScale);
		PlayerData.Instance.gold = 33;
		Run("key Escape", "click Quit", "wait 0.1");
		Assert.Equal(1, Application.loadedLevel);
		Assert.Equal(1, Time.timeScale);
		Restart();
		// Gold set before Quit is still there after the restart.
		Assert.Equal(33, PlayerData.Instance.gold);
		Run("click Play", "wait 0.1");
		KillKing();
		// PlayAgain logs its analytics event and reloads Game (2) with game over cleared. Upgrades
		// loads scene 3.
		Assert.Contains("Analytics onClickConquest {sender: GameOver, kingNum: 1}", Run("wait 2.1", "click PlayAgain", "wait 0.1"));
		Assert.Equal(2, Application.loadedLevel);
		Assert.False(Player.isGameOver);
		KillKing();
		Run("wait 2.1", "click Upgrades", "wait 0.1");
		Assert.Equal(3, Application.loadedLevel);
	}

	[Fact]
	public void SettingsTakeEffectAreSavedAndComeBack() {
		Conquest();
		// The three toggles in the pause panel turn music and sound effects off and fullscreen on.
		// With SFX off, 20 s of play records no sounds.
		Run("key Escape", "click Music", "click SFX", "click Fullscreen", "show");
		Assert.True(MasterAudio.playlistMuted);
		Assert.True(Screen.fullScreen);
		Assert.DoesNotContain("sounds", Run("click Resume", "wait 20", "show"));
		Restart();
		Assert.Equal(new[] { false, false, true }, new[] { PlayerData.Instance.musicOn, PlayerData.Instance.sfxOn, PlayerData.Instance.fullscreen });
		// Host.Start resets neither PlayerPrefs nor MasterAudio, so the mute is cleared by hand
		// and the saved settings must bring it back.
		Host.Start();
		MasterAudio.playlistMuted = false;
		Conquest();
		string screen = Run("key Escape", "show");
		Assert.Contains("toggle Music: off", screen);
		Assert.Contains("toggle SFX: off", screen);
		Assert.Contains("toggle Fullscreen: on", screen);
		Assert.True(MasterAudio.playlistMuted);
		Run("click SFX", "click Resume", "wait 20");
		// Turning SFX back on lets sounds play again, such as Click.
		Assert.Contains("sounds: Click", Run("show"));
	}

	[Fact]
	public void AnObjectIsDestroyedDeactivatedOrDisabledAfterItsLifetime() {
		Conquest();
		Lifetime[] lifetimes = new Lifetime[3];
		// Each object is built inactive and activated only once its lifetime and onExpire are set.
		// onExpire takes the values 0, 1 and 2 in turn.
		for (int i = 0; i < 3; i++) {
			GameObject effect = new GameObject("Effect");
			effect.SetActive(false);
			lifetimes[i] = effect.AddComponent<Lifetime>();
			lifetimes[i].lifetime = 1;
			lifetimes[i].onExpire = (Lifetime.OnExpire)i;
			effect.SetActive(true);
		}
		Run("wait 0.9");
		Assert.All(lifetimes, l => Assert.True(l && l.enabled && l.gameObject.activeSelf));
		// Between 0.9 s and 1.1 s, expiry destroys the first object, deactivates the second and
		// disables the third.
		Run("wait 0.2");
		Assert.False(lifetimes[0]);
		Assert.False(lifetimes[1].gameObject.activeSelf);
		Assert.False(lifetimes[2].enabled);
	}
}
