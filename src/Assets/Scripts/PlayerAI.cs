/*
 * Computer-controlled opponent that shadows the human player's position, earns bonus income and
 * buys units on a timer. Start registers the shared Instance and launches Think. Update recomputes
 * the bonus before running the base recharge.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerAI : Player {
	public static PlayerAI Instance {
		get;
		internal set;
	}

	public float thinkTimeMin = 1.0f;
	public float thinkTimeMax = 1.0f;
	public float spawnChance = 0.5f;

	public float resourceRechargeScalar = 1.0f;		// per percentage above 1.0
	public float resourceDistanceScalar = 0.01f;	// per unit horizontally of Z plane
	public float resourceEnemyArmyScalar = 1.0f;
	public int armyBoostThreshold = 10;
	public float armyBoostUnitCostScalar = 1.0f;
	public float armyBoostCooldown = 60.0f;

	private float armyBoostRemaining = 0;
	private float lastBoostAmount = 0;
	private float resourceBonus = 0;

	// Use this for initialization
	public override void Start () {
		base.Start();

		Instance = this;

		StartCoroutine(Think());
	}
	
	// Update is called once per frame
	public override void Update () {
		if (PlayerHuman.Instance)
			transform.position = PlayerHuman.Instance.transform.position;

		if (armyBoostThreshold > 0)
			armyBoostRemaining -= Time.deltaTime;

		if (PlayerHuman.Instance) {
			// The bonus is rebuilt each frame. Example: human army 8 against 5 with scalar 1 adds
			// 3, x 200 times 0.01 adds 2, and a human rate of 1.5 adds 0.5, giving 5.5 per second
			// on top of resourceChargeRate.
			resourceBonus = 0;

			if (resourceEnemyArmyScalar > 0 && PlayerHuman.Instance.army.Count > army.Count)
				resourceBonus += resourceEnemyArmyScalar * (PlayerHuman.Instance.army.Count - army.Count);

			if (resourceDistanceScalar > 0)
				resourceBonus += resourceDistanceScalar * transform.position.x;

			if (resourceRechargeScalar > 0 && PlayerHuman.Instance.resourceChargeRate > 1.0f)
				resourceBonus += (PlayerHuman.Instance.resourceChargeRate - 1.0f) * resourceRechargeScalar;

			if (resourceBonus > 0)
				resources += resourceBonus * Time.deltaTime;
		}

		// Bonus income is added before this call, and the base cap applies only while resources
		// are below resourcesMax.
		base.Update();
	}

	IEnumerator Think () {
		while (true) {
			yield return new WaitForSeconds(Random.Range(thinkTimeMin, thinkTimeMax));

			// A boost grants the human army's total unit cost times the scalar, then waits
			// armyBoostCooldown seconds, counted down in Update.
			if (armyBoostThreshold > 0 && PlayerHuman.Instance.army.Count > armyBoostThreshold && armyBoostRemaining <= 0) {
				lastBoostAmount = PlayerHuman.Instance.ArmyUnitCost() * armyBoostUnitCostScalar;
				resources += lastBoostAmount;
				armyBoostRemaining = armyBoostCooldown;
			}

			// Buying is certain at chance 1 or when outnumbered; otherwise it depends on a random
			// roll against spawnChance.
			if (spawnChance == 1.0f || PlayerHuman.Instance.army.Count > army.Count || Random.Range(0.0f, 1.0f) <= spawnChance) {
				// Makes ten attempts, one per frame, each with a random catalogued unit and a
				// random spawn; units and spawns must be non-empty.
				int numBuys = 10;
				do {
					Unit unit = units[0];
					if (units.Count > 1)
						unit = units[Random.Range(0, units.Count)];

					Spawn spawn = spawns[0];
					if (spawns.Count > 1)
						spawn = spawns[Random.Range(0, spawns.Count)];

					if (resources >= unit.resourceCost && spawn.IsReady)
						UnitSpawn(unit, spawn);

					numBuys--;
					yield return null;
				} while (numBuys > 0);
			}
		}
	}

	void OnGUI() {
		if (debug) {
			GUI.skin = guiSkin;
			GUI.depth = -1;
			Util.ScaleGUI();
			GUILayout.BeginArea(new Rect(0, 0, Util.guiResolution.x, Util.guiResolution.y));
			GUILayout.BeginHorizontal();		// X-Centering ----------

			GUILayout.FlexibleSpace();

			GUI.color = Color.green;
			GUILayout.BeginVertical();
			// Debug overlay: the figure in parentheses is total spent, and the charge shown
			// includes the bonus.
			GUILayout.Label("RESOURCES: " + resources.ToString("0") + " (" + resourcesSpent.ToString("0") + ")");
			GUILayout.Label("CHARGE: " + (resourceChargeRate + resourceBonus).ToString("0.00") + "/s");
			GUILayout.Label("ARMY: " + army.Count);
			if (armyBoostRemaining > 0)
				GUILayout.Label("BOOST! (" + armyBoostRemaining.ToString("0.0") + ") [" + lastBoostAmount.ToString("0") + "]");
			GUI.color = Color.white;
			GUILayout.EndVertical();

			GUILayout.EndHorizontal();			// X-Centering ----------
			GUILayout.EndArea();
		}
	}
}
