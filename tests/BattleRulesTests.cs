/*
 * Checks the battle rules in a conquest that has just started: damage and death, damage over time,
 * knockback and stun, refused spawns and spells, the AI's income, formation and the king's alert.
 * Units are made through the same paths the game uses: a number key for the player, and UnitSpawn
 * for the AI. Each test then drives frames with the host commands given to Run and checks the
 * state and the printed screen.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The rules the battle rests on, in a conquest just begun.
public class BattleRulesTests : Play {
	/// <summary>
	/// xUnit builds a new instance for each test, so every test starts from a fresh conquest.
	/// </summary>
	public BattleRulesTests() {
		Conquest();
	}

	/// <summary>
	/// Resources are topped up so that the Alpha2 key can spawn the unit. The 0.1 s wait lets the
	/// spawn happen before the army's last unit is read.
	/// </summary>
	static Unit SpawnKnight() {
		Player.resources = 10;
		Run("key Alpha2", "wait 0.1");
		return Player.army.Last();
	}

	static Unit SpawnGoblin() {
		PlayerAI.Instance.resources = 10;
		PlayerAI.Instance.UnitSpawn(PlayerAI.Instance.units[0], PlayerAI.Instance.spawns[0]);
		return PlayerAI.Instance.army.Last();
	}

	/// <summary>
	/// Builds a hit at the origin with fixed directions. Only the values that the tests vary are
	/// parameters.
	/// </summary>
	static Health.DamageInfo Hit(float damage, Unit attacker = null, float knockback = 0, float stuntime = 0, float damagePerSecond = 0, float damageDuration = 0) {
		return new Health.DamageInfo(damage, attacker, Vector3.zero, Vector3.forward, Vector3.right, knockback, stuntime, damagePerSecond, damageDuration);
	}

	[Fact]
	public void DamageLowersHealthUntilTheUnitDiesOnce() {
		Unit knight = SpawnKnight();
		Health health = knight.GetComponent<Health>();
		health.Damage(Hit(30));
		Run("wait 0.1");
		// With 30 damage taken from 100 health, health reads 70 and the slider 0.7.
		Assert.Equal(70, health.CurrentHealth);
		Assert.Equal(0.7f, health.healthSlider.value, 3);
		// The killing hit moves the unit to the Dead layer, disables it and parents it to the tile
		// it stands on. It plays Die once.
		health.Damage(Hit(100));
		Assert.False(health.IsAlive());
		Assert.Equal(LayerMask.NameToLayer("Dead"), knight.gameObject.layer);
		Assert.False(knight.enabled);
		Assert.Equal(World.Instance.GetTileAtPosition(knight.transform.position).transform, knight.transform.parent);
		Assert.Contains("sounds: Die", Run("show"));
		// A hit on a dead unit leaves health at 0 and plays no second Die.
		health.Damage(Hit(100));
		Assert.Equal(0, health.CurrentHealth);
		Assert.DoesNotContain("Die", Run("wait 0.1", "show"));
		Assert.DoesNotContain(knight, Player.army);
	}

	[Fact]
	public void DamageOverTimeRunsForItsDurationOrUntilCleared() {
		Unit knight = SpawnKnight();
		Health health = knight.GetComponent<Health>();
		// 10 per second for 1 s: the indicator is on at 0.5 s, and by 1.5 s health is 90 and the
		// indicator is off.
		health.Damage(Hit(0, damagePerSecond: 10, damageDuration: 1));
		Run("wait 0.5");
		Assert.True(knight.dpsIndicator.activeSelf);
		Run("wait 1");
		Assert.Equal(90, health.CurrentHealth, 0);
		Assert.False(knight.dpsIndicator.activeSelf);
		health.Damage(Hit(0, damagePerSecond: 10, damageDuration: 5));
		Run("wait 1");
		// A damagePerSecond of -1 clears the 5 s effect after its first second, so health stays at
		// 80 (90 - 10).
		health.Damage(Hit(0, damagePerSecond: -1));
		Run("wait 1");
		Assert.Equal(80, health.CurrentHealth, 0);
	}

	[Fact]
	public void KnockbackPushesAndStunHoldsTheHitUnitWhichTurnsOnItsAttacker() {
		Unit knight = SpawnKnight();
		Unit attacker = SpawnGoblin();
		Vector3 before = knight.transform.position;
		// The hit unit targets its attacker at once. The 3 knockback moves it 1 to 2 along x with
		// no change in z, and the stun indicator is gone once the 1.5 s stun ends.
		knight.GetComponent<Health>().Damage(Hit(10, attacker, knockback: 3, stuntime: 1.5f));
		Assert.Equal(attacker.gameObject, knight.CombatTarget);
		Run("wait 0.1");
		Assert.True(knight.stunIndicator.activeSelf);
		Run("wait 1");
		Assert.InRange(knight.transform.position.x - before.x, 1, 2);
		Assert.InRange(knight.transform.position.z - before.z, -0.1f, 0.1f);
		Run("wait 0.5");
		Assert.False(knight.stunIndicator.activeSelf);
	}

	[Fact]
	public void AHitUnitTakesUpItsBattleOnceWhenItsLastKnockbackEnds() {
		Unit knight = SpawnKnight();
		Unit attacker = SpawnGoblin();
		Vector3 before = knight.transform.position;
		knight.GetComponent<Health>().Damage(Hit(10, attacker, knockback: 2, stuntime: 0.5f));
		Run("wait 0.3");
		// The second hit lands during the first knockback. z must stay put until the last
		// knockback ends, and then the unit moves at no more than runSpeed.
		knight.GetComponent<Health>().Damage(Hit(10, attacker, knockback: 2));
		Run("wait 0.9");
		Assert.InRange(knight.transform.position.z - before.z, -0.1f, 0.1f);
		Run("wait 0.5");
		before = knight.transform.position;
		Run("wait 1");
		Assert.InRange(Vector3.Distance(before, knight.transform.position), 1, knight.runSpeed + 0.1f);
	}

	[Fact]
	public void ASpawnIsRefusedWhileResourcesAreShortTheArmyIsFullOrTheLaneCoolsDown() {
		// 4 resources are too few for a spawn, and none are charged for the refusal.
		Player.resources = 4;
		Run("key Alpha1");
		Assert.Empty(Player.army);
		Assert.Equal(4, Player.resources, 0);
		// With armyMax at 1, the second spawn is refused, and the ARMY label is given a red
		// outline.
		Player.armyMax = 1;
		SpawnKnight();
		Player.resources = 10;
		Run("key Alpha1");
		Assert.Single(Player.army);
		Assert.Contains("ARMY: 1/1 MAX [outline red]", Run("show"));
		Player.armyMax = 5;
		// Lane 2 still cools down from the spawn above, so its button (the second one named Lane)
		// is not interactable.
		Run("key Alpha2");
		Assert.Single(Player.army);
		Assert.Contains("Lane is not interactable", Run("click Lane 2"));
	}

	[Fact]
	public void ASpellIsNotCastWithoutItsCost() {
		Spell fireball = Prefabs.Spell;
		Player.resources = 4;
		Assert.False(fireball.Cast(Vector3.zero));
		Assert.Equal(4, Player.resources);
		Assert.Null(Object.FindObjectsOfType<SoundEffect>().FirstOrDefault());
	}

	[Fact]
	public void TheAiGainsResourcesByDistanceArmyDifferenceAndThePlayersRecharge() {
		PlayerAI ai = PlayerAI.Instance;
		// Gain measures income per second over 0.1 s from zero. The expected rates grow from 0.5
		// to 1.5 with the recharge rate, to 2.5 at distance 100, and to 4.5 with the larger army.
		float Gain() {
			ai.resources = 0;
			Run("wait 0.1");
			return ai.resources / 0.1f;
		}
		Assert.Equal(0.5f, Gain(), 2);
		Player.resourceChargeRate = 2;
		Assert.Equal(1.5f, Gain(), 2);
		Player.transform.position = new Vector3(100, 0, 0);
		Run("wait 0.1");
		Assert.Equal(2.5f, Gain(), 1);
		Player.army.Add(SpawnKnight());
		Assert.Equal(4.5f, Gain(), 1);
		// With a threshold of 1, the boost label appears within 4 s.
		ai.armyBoostThreshold = 1;
		Assert.Contains("gui: BOOST! (", Run("key BackQuote", "wait 4", "show"));
	}

	[Fact]
	public void AUnitOutOfFormationWaits() {
		Unit front = SpawnKnight();
		Run("wait 1");
		Unit back = SpawnKnight();
		Assert.True(Player.UnitMayMove(front));
		// Moving the back unit 20 along z puts the formation out of line, so the front unit may no
		// longer move.
		back.transform.position += new Vector3(0, 0, 20);
		Assert.False(Player.UnitMayMove(front));
	}

	[Fact]
	public void TheKingsAlertShowsWhileAUnitTargetsHim() {
		PlayerAI.Instance.resources = 10;
		PlayerAI.Instance.UnitSpawn(PlayerAI.Instance.units[0], PlayerAI.Instance.spawns[2]);
		Unit goblin = PlayerAI.Instance.army.Last();
		// A goblin on lane 2, set 3 units from the king, targets him within 0.6 s. Once it is
		// destroyed, the alert hides on the next frame.
		goblin.transform.position = Player.king.transform.position + new Vector3(3, 0, 0);
		Assert.Contains("Alert shown", Run("wait 0.6", "show"));
		Assert.Equal(Player.king, goblin.CombatTarget);
		Object.DestroyImmediate(goblin.gameObject);
		Assert.Contains("Alert hidden", Run("wait 0.1", "show"));
	}
}
