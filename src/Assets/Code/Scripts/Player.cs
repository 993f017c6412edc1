/*
 * Holds one side's resources, army and spawn points. Start sets starting resources and claims
 * same-tagged units already in the scene. Update prunes dead units, recharges resources, sorts the
 * army front to back and keeps spawns pinned just past the camera edge behind the player. Units
 * and spawns are also claimed on trigger contact or by the position sweeps. UnitSpawn spends
 * resources to create new army members. The units list is a catalog of recruitable prefabs,
 * separate from the live army.
 */
using UnityEngine;
using System.Collections.Generic;

public class Player : MonoBehaviour {
	public bool debug = false;
	public float resourceChargeRate = 1.0f;
	public float resources = 0;
	public float resourcesMax = 10;
	public float resourcesStart = 10;
	public float resourcesSpent = 0;
	protected LayerMask groundMask = 0;

	/// <summary>
	/// -1 means no army cap; resourcesMax uses the same -1 convention for unlimited resources.
	/// </summary>
	public int armyMax = -1;
	public List<Unit> units = new List<Unit>();
	public List<Unit> army = new List<Unit>();

	public List<Spawn> spawns = new List<Spawn>();
	public GameObject[] followSpawnPosition;

	public GUISkin guiSkin;

	// Use this for initialization
	public virtual void Start () {
		if (groundMask == 0)
			groundMask = 1 << LayerMask.NameToLayer("Ground");

		resources = resourcesStart;

		// The tag marks the side: every other object sharing this player's tag that has a Unit and
		// no UnitDummy joins the army.
		GameObject[] army = GameObject.FindGameObjectsWithTag(gameObject.tag);
		foreach (GameObject unit in army) {
			if (unit != gameObject) {
				Unit u = unit.GetComponent<Unit>();
				if (u && !unit.GetComponent<UnitDummy>()) {
					u.Player = this;
					this.army.Add(u);
				}
			}
		}

		UpdateSpawnPositions();
	}
	
	// Update is called once per frame
	public virtual void Update () {
		army.RemoveAll(u => u == null || !Health.IsAlive(u.gameObject));

		// Example: rate 1, max 10, resources 9.5 and a 1 s frame give 10.5, which is then clamped
		// to 10.
		if (resourcesMax == -1 || resources < resourcesMax) {
			resources += resourceChargeRate * Time.deltaTime;

			if (resourcesMax > -1 && resources > resourcesMax)
				resources = resourcesMax;
		}

		// With SortUnitsByDistance, army[0] is the unit furthest along the facing direction.
		army.Sort(SortUnitsByDistance);
		UpdateSpawnPositions();

		if (Input.GetKeyDown(KeyCode.BackQuote))
			debug = !debug;
	}

	public void UnitSpawn(Unit unitPrefab, Spawn spawn) {
		if (!unitPrefab || !spawn || !spawn.IsReady)
			return;

		if (resources < unitPrefab.resourceCost)
			return;

		if (armyMax > -1 && army.Count >= armyMax)
			return;

		resources -= unitPrefab.resourceCost;
		resourcesSpent += unitPrefab.resourceCost;

		GameObject spawnedUnit = spawn.DoSpawn(unitPrefab.gameObject);
		Unit u = spawnedUnit.GetComponent<Unit>();
		u.Player = this;
		army.Add(u);
	}

	public float ArmyUnitCost() {
		float cost = 0;
		foreach (Unit u in army)
			cost += u.resourceCost;
		return cost;
	}
	public virtual void OnTriggerEnter(Collider other) {
		if (debug)
			Debug.Log(name + " triggered by " + other.name);

		Spawn spawn = other.GetComponent<Spawn>();
		if (spawn && spawn.gameObject.tag == gameObject.tag) {
			AddSpawn(spawn);
		} else if (Health.IsAlive(other.gameObject)) {
			Unit unit = other.GetComponent<Unit>();
			if (unit && !army.Contains(unit) && unit.gameObject.tag == gameObject.tag) {
				if (debug)
					Debug.Log(unit.name + " is a new unit!");

				AddUnit(unit);
			}
		}
	}

	void AddUnit(Unit unit) {
		UnitDummy unitDummy = unit as UnitDummy;
		if (unitDummy) {
			// Find returns a Unit, which converts to false when no name matches, so each prefab
			// name is catalogued once.
			if (!units.Find(u => u.name == unitDummy.unit.name))
				units.Add(unitDummy.unit);

			// The dummy is replaced by a live copy of its real unit at the same pose, then hidden.
			GameObject ua = Instantiate(unitDummy.unit.gameObject, unit.transform.position, unit.transform.rotation) as GameObject;
			Unit u = ua.GetComponent<Unit>();
			army.Add(u);
			u.Player = this;

			unitDummy.gameObject.SetActive(false);
		} else {
			army.Add(unit);
			unit.Player = this;

			if (!units.Find(u => u.name == unit.name)) {
				GameObject resourcePrefab = Resources.Load(unit.name) as GameObject;
				if (resourcePrefab) {
					Unit prefabUnit = resourcePrefab.GetComponent<Unit>();
					if (prefabUnit)
						units.Add(prefabUnit);
					else
						Debug.LogError("Can't find prefab for " + unit.name);
				}
			}
		}
	}

	protected virtual void AddSpawn(Spawn newSpawn, bool updateToCamera = true) {
		if (!newSpawn)
			return;

		if (debug)
			Debug.Log(name + " adding " + newSpawn.name);

		// Disabling the collider stops the same spawn from triggering this player again, and
		// parenting makes it travel with the player.
		if (newSpawn.GetComponent<Collider>())
			newSpawn.GetComponent<Collider>().enabled = false;

		newSpawn.transform.SetParent(transform);
		spawns.Add(newSpawn);
		newSpawn.Attach(this);
		spawns.Sort(SortSpawns);

		if (updateToCamera)
			UpdateSpawnPositions();
	}

	public void UpdateSpawnPositions() {
		Vector3 vp = Vector3.zero;
		// Viewport x 0 is the left screen edge and 1 the right, which picks the edge behind a
		// player facing +x or -x.
		if (transform.forward.x < 0.0f)
			vp.x = 1.0f;

		Vector3 screenPosition = Camera.main.ViewportToWorldPoint(vp);
		// Spawns sit forward.x beyond that edge. Example: a left edge at x -8 with forward (1,0,0)
		// places them at x -9.
		foreach (Spawn spawn in spawns)
			spawn.transform.position = new Vector3(screenPosition.x - transform.forward.x, spawn.transform.position.y, spawn.transform.position.z);

		// Followers snap to the spawn whose name contains Spawn 1, so such a spawn must exist
		// whenever followers are set.
		foreach (GameObject follow in followSpawnPosition)
			follow.transform.position = spawns.Find(s => s.name.Contains("Spawn 1")).transform.position;
	}

	public void AddSpawnsForPosition(bool updateToCamera) {
		foreach (Spawn spawn in FindObjectsOfType<Spawn>()) {
			if (debug)
				Debug.Log("Found " + spawn.name + " at x=" + spawn.transform.position.x);

			if (spawn.gameObject.tag == gameObject.tag && !spawns.Contains(spawn)) {
				// Needs at least one claimed spawn; spawns left of spawns[0] are pulled to its x
				// before being added.
				if (spawn.transform.position.x < spawns[0].transform.position.x) {
					spawn.transform.position = new Vector3(spawns[0].transform.position.x, spawn.transform.position.y, spawn.transform.position.z);
					AddSpawn(spawn, updateToCamera);
				}
			}
		}
	}

	public void AddUnitsForPosition() {
		for (int i = 0; i < Unit.units.Count; ++i) {
			Unit otherUnit = Unit.units[i];
			if (otherUnit.gameObject.tag == gameObject.tag) {
				// Regular units join if they are not yet in the army, and dummies if their name is
				// not yet catalogued, in both cases only when left of spawns[0].
				if ((!(otherUnit as UnitDummy) && !army.Contains(otherUnit)) ||
					((otherUnit as UnitDummy) && !this.units.Find(u => u.name == otherUnit.name))) {
					if (otherUnit.transform.position.x < spawns[0].transform.position.x)
						AddUnit(otherUnit);
				}
			}
		}

		foreach (Unit unit in army) {
			// Army units behind the human player's first spawn are destroyed at once, and the
			// RemoveAll below drops their now-null references.
			if (unit.transform.position.x < PlayerHuman.Instance.spawns[0].transform.position.x) {
				GameObject.DestroyImmediate(unit.gameObject);
			}
		}
		army.RemoveAll(u => u == null);
	}

	int SortSpawns(Spawn a, Spawn b) {
		if (!a || !b)
			return 0;

		if (a.transform.position.z > b.transform.position.z)
			return -1;

		if (a.transform.position.z < b.transform.position.z)
			return  1;

		return 0;
	}
	int SortUnitsByDistance(Unit a, Unit b) {
		if (a == null || b == null)
			return 0;

		// Facing +x, larger x comes first; facing -x, smaller x comes first, so the front of the
		// army leads.
		if (transform.forward.x > 0) {
			if (a.transform.position.x > b.transform.position.x)
				return -1;
			else if (a.transform.position.x < b.transform.position.x)
				return 1;
		} else {
			if (a.transform.position.x > b.transform.position.x)
				return 1;
			else if (a.transform.position.x < b.transform.position.x)
				return -1;
		}

		return 0;
	}

	public virtual bool UnitMayMove(Unit unit) {
		return true;
	}
}
