/*
 * Runs the human side of play. Start copies stats and spells from PlayerData.Instance, drops a
 * flag at the saved record distance, and moves the player, its army and PlayerAI to the last
 * 100-unit mark before that record. Update moves the player behind its front unit, tracks the
 * mouse on the ground, and either casts the chosen spell or passes the click to a Clickable.
 * Triggers collect coins or punish enemies that slip through, and GameOver runs once, then saves
 * the record after a delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using UnityEngine.EventSystems;

public class PlayerHuman : Player {
	public delegate void OnGameOver();
	public delegate void OnNewGreatestDistance();

	/// <summary>
	/// Assigned in Start. Spell reads it to check and spend resources.
	/// </summary>
	public static PlayerHuman Instance { get; internal set; }
	
	public bool enemiesDamageArmyMax = true;
	public bool enemiesDamageCastle = true;
	public float unitLeadDistance = 5.0f;
	public float followSpeed = 1.0f;
	public GameObject king;
	public GameObject flagPrefab;
	public LayerMask clickLayers = 0;
	[HideInInspector] public Unit spawnUnit;
	public List<Spell> spells = new List<Spell>();
	public int castleHealth;
	float camOrthoSize = 5.0f;
	/// <summary>
	/// Only x and z are written from raycasts, so y stays at 0.
	/// </summary>
	Vector3 mousePositionGround = Vector3.zero;
	bool gameOverMan;
	Spell spell;
	GameObject spellIndicator;
	public OnGameOver OnGameOverTargets;
	public OnNewGreatestDistance OnNewGreatestDistanceTargets;
	
	GameObject flag;
	
	public bool isGameOver { get { return gameOverMan; } }
	public float ConquestTime { get; internal set; }
	public int ConquestGold { get; set; }
	public Spell Spell { 
		get { return spell; }
		// Assigning the same spell returns early, so no duplicate indicator is made. A new spell
		// destroys the old indicator and spawns its own at the mouse, visible only when
		// affordable.
		set { 
			if (spell == value)
				return;

			if (spellIndicator) Destroy(spellIndicator);
			spell = value;
			if (spell) {
				spellIndicator = Instantiate(spell.spellIndicator, mousePositionGround, Quaternion.identity) as GameObject;
				spellIndicator.SetActive(spell.isReady);
			}
		}
	}

	public override void Start()
	{
		base.Start();
		Instance = this;

		// Read before AddSpawnsForPosition below, so it is the base size that the AddSpawn
		// override grows from.
		camOrthoSize = Camera.main.orthographicSize;

		resources = PlayerData.Instance.resourceStart;
		resourcesMax = PlayerData.Instance.resources;
		resourceChargeRate = PlayerData.Instance.resourceRecharge;
		armyMax = PlayerData.Instance.armySize;
		castleHealth = PlayerData.Instance.castleHealth;

		if (king) {
			Health health = king.GetComponent<Health>();
			if (health) 
				health.CurrentHealth = health.healthMax = PlayerData.Instance.kingHealth;
		}

		if (units.Count > 0) spawnUnit = units[0];

		foreach (string spellResource in PlayerData.Instance.spells) {
			GameObject spellPrefab = Resources.Load(spellResource) as GameObject;
			spells.Add(spellPrefab.GetComponent<Spell>());
		}

		// No flag while the record is still 0.
		if (flagPrefab && PlayerData.Instance.greatestDistance > 0.0f) {
			Vector3 flagPos = Vector3.zero;
			flagPos.x = PlayerData.Instance.greatestDistance;
			flag = Instantiate(flagPrefab, flagPos, Quaternion.identity) as GameObject;
		}

		OnNewGreatestDistanceTargets += OnNewGreatestDistanceHandler;
		// Rounds the record down to a multiple of 100, e.g. 257.4 becomes 257, then 2, then 200.
		float kingTargetX = ((int)PlayerData.Instance.greatestDistance / 100) * 100;
		transform.Translate(Vector3.right * kingTargetX, Space.World); // align player to Position
		AddSpawnsForPosition(false);
		foreach (Unit unit in army)
			unit.transform.Translate(Vector3.right * kingTargetX, Space.World);
		World.Instance.CreateTiles(transform.position);
		AddUnitsForPosition();

		//spawn/align PlayerAI with Player
		PlayerAI.Instance.transform.position = transform.position;
		PlayerAI.Instance.AddSpawnsForPosition(false);
		PlayerAI.Instance.AddUnitsForPosition();
		
		CameraController.Instance.SnapToFollowPosition();

		World.Instance.UpdateTiles();
	}

	public override void Update()
	{
		base.Update();

		if (gameOverMan) { 
			return; 
		}

		// A missing or dead king ends the game.
		if (!king || !Health.IsAlive(king)) {
			GameOver();
			return;
		}

		ConquestTime += Time.deltaTime;

		float startX = transform.position.x;

		if (army.Count > 0) { 
			// Moves forward only while the front unit is more than unitLeadDistance ahead along
			// the player's forward axis, at followSpeed units per second.
			if (transform.InverseTransformPoint(army[0].transform.position).z > unitLeadDistance) { 
				transform.position += transform.forward * followSpeed * Time.deltaTime;
			}
		}

		// Fires on the single frame the player crosses the saved record from at or below it to
		// beyond it. It never fires before any record exists.
		if (PlayerData.Instance.greatestDistance > 0.0f && startX <= PlayerData.Instance.greatestDistance &&
		    transform.position.x > PlayerData.Instance.greatestDistance)  {
			if (OnNewGreatestDistanceTargets != null) OnNewGreatestDistanceTargets();
		}

		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

		RaycastHit hitInfo;
		if (Physics.Raycast(ray, out hitInfo, 100.0f, groundMask)) {
			mousePositionGround.x = hitInfo.point.x;
			mousePositionGround.z = hitInfo.point.z;
		}

		if (spellIndicator) {
			spellIndicator.transform.position = mousePositionGround;
			spellIndicator.SetActive(spell ? spell.isReady : false);
		}

		// Spell casts and Clickable clicks are both ignored while the pointer is over UI.
		if (Input.GetMouseButtonDown(0) && Physics.Raycast(ray, out hitInfo, 100.0f, clickLayers)) {
			if (Spell != null && !EventSystem.current.IsPointerOverGameObject()) {
				Spell.Cast(hitInfo.point);
				// Clearing the spell also destroys its indicator through the setter, whatever Cast
				// returned.
				Spell = null;
			}
			else if (!EventSystem.current.IsPointerOverGameObject()) {
				Clickable clickable = hitInfo.collider.GetComponent<Clickable>();
				if (clickable) {
					clickable.OnClick();
				}
				else {
					Debug.LogWarning("Could not get Clickable from " + hitInfo.collider.name);
				}
			}
		}

		if (debug && army.Count > 2) {
			Unit frontUnit = army[0];
			Unit backUnit = army[army.Count - 1];
			float distance = Vector3.Distance(frontUnit.transform.position, backUnit.transform.position);
                // Red once the front-to-back gap reaches the first spawn's local z distance, the
                // same limit UnitMayMove enforces.
                Color lineColor = distance >= Mathf.Abs(spawns[0].transform.localPosition.z) ? Color.red : Color.yellow;
			Debug.DrawLine(frontUnit.transform.position, backUnit.transform.position, lineColor);
        }
    }

    protected override void AddSpawn(Spawn newSpawn, bool updateToCamera = true) {
        base.AddSpawn(newSpawn, updateToCamera);

        // The view grows 2 per spawn beyond three, e.g. five spawns with base size 5 give 9.
        if (spawns.Count > 3) {
            if (CameraController.Instance) { 
                CameraController.Instance.SetOrthographicSize(camOrthoSize + ((spawns.Count - 3) * 2.0f));
            }
            else {
                Camera.main.orthographicSize = camOrthoSize + ((spawns.Count - 3) * 2.0f);
            }
        }
    }

    public override void OnTriggerEnter(Collider other)
    {
		base.OnTriggerEnter(other);

		// Coins are handled before the alive check and never count as enemies.
		Coin coin = other.GetComponent<Coin>();
		if (coin) {
			ConquestGold += 1;
			PlayerData.Instance.gold += 1;
			Destroy(other.gameObject);
			
			MasterAudio.PlaySoundAndForget("Coin Collect");

			return;
		}

		if (!Health.IsAlive(other.gameObject)) 
			return;

		Unit unit = other.GetComponent<Unit>();
		UnitDummy dummy = other.GetComponent<UnitDummy>();
		// An enemy is any live Unit without UnitDummy that is not in this army. It is removed from
		// PlayerAI's army before being destroyed.
		if (unit && !dummy && !army.Contains(unit)) {
			if (debug) Debug.Log(unit.name + " enemy got through!");

			if (PlayerAI.Instance) 
				PlayerAI.Instance.army.Remove(unit);
			Destroy(unit.gameObject);

			if (enemiesDamageArmyMax) { 
				// Drops by one but never below 0.
				armyMax = Mathf.Clamp(armyMax - 1, 0, armyMax);
			}

			if (enemiesDamageCastle) {
				castleHealth--;
				
				MasterAudio.PlaySoundAndForget("Castle Hit");

				// Only an exact hit of 0 ends the game.
				if (castleHealth == 0) { 
					GameOver();
				}
			}
		}
	}

	public void GameOver()
	{
		// Makes repeated calls harmless, and the flag also halts Update.
		if (gameOverMan) return;

		gameOverMan = true;
		
		Analytics.Instance.CustomEvent("onGameOver", new Dictionary<string, object> {
			{ "distance", transform.position.x.ToString("0") },
			{ "kingNum", PlayerData.Instance.kingNumber },
			{ "gold", PlayerData.Instance.gold.ToString("0") },
			{ "conquestTime", ConquestTime.ToString("0") }
		});

		StartCoroutine(DoGameOver());
	}

	IEnumerator DoGameOver()
	{
		// The army flees, listeners run and the save happens only after two seconds.
		yield return new WaitForSeconds(2.0f);

		foreach (Unit unit in army)
			unit.Flee();

		if (OnGameOverTargets != null) OnGameOverTargets();

		PlayerData.Instance.kingNumber++;
		// A new record also moves the existing flag to the final position.
		if (PlayerData.Instance.greatestDistance < transform.position.x) {
			PlayerData.Instance.greatestDistance = transform.position.x;
			if (flag) flag.transform.position = transform.position;
		}
		PlayerData.Instance.Save();
    }
	
	/// <summary>
	/// Subscribed in Start. Crossing the old record refills resources to resourcesMax.
	/// </summary>
	void OnNewGreatestDistanceHandler()
	{
		// recharge mana
		resources = resourcesMax;
    }

    public override bool UnitMayMove(Unit unit)
    {
        if (!base.UnitMayMove(unit)) return false;

        if (army.Count <= 1) return true;

        // Units may move only while within the first spawn's local z distance of the rearmost
        // unit, which keeps the column from stretching.
        return (Mathf.Abs(unit.transform.position.z - army[army.Count - 1].transform.position.z) < Mathf.Abs(spawns[0].transform.localPosition.z));
    }
}
