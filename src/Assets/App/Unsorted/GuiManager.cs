/*
 * Runs the in-game HUD for the human player. Start waits until PlayerHuman.Instance exists, then
 * applies the saved music, sound-effect and fullscreen settings from PlayerData to MasterAudio and
 * to the toggles, builds buttons for spawns, units and spells from prefab buttons, and subscribes
 * to the game-over and new-greatest-distance events. Update then rewrites the status texts every
 * frame, keeps spawn buttons over their spawn points, refreshes button labels and colours, and
 * turns number keys, letter keys and Escape into the same actions the buttons perform. Each button
 * list is kept in the same order as the matching player list, and OnClickSpawn relies on that
 * index match.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DarkTonic.MasterAudio;

public class GuiManager : MonoBehaviour {

	public Text playerResources;
	public Text playerArmy;
	public Text playerCastle;
	public Text playerGold;
	/// <summary>
	/// Every entry is overwritten each frame with the player's x position, formatted to one
	/// decimal.
	/// </summary>
	public Text[] playerDistances;

	public Text[] greatestDistances;

	public Text kingName;
	public Text greatestDistance;
	public Text newGreatestDistance;
	/// <summary>
	/// OnNewGreatestDistance activates these objects together; nothing in this class deactivates
	/// them.
	/// </summary>
	public GameObject[] onNewGreatestDistanceSetActive;

	public GameObject pausePanel;
	/// <summary>
	/// In Start, every toggle in each array is set from the saved value, so several panels can show
	/// the same setting.
	/// </summary>
	public Toggle[] musicToggles, sfxToggles, fullscreenToggles;

	public GameObject gameOverPanel;

	public Button spawnButton;
	public Button unitButton;
	public Button spellButton;
	/// <summary>
	/// Each list holds clones in the same order as the player's spawns, units or spells, so a
	/// button's list position is the index of its spawn and of its shortcut key.
	/// </summary>
	List<Button> spawnButtons = new List<Button>();
	List<Button> unitButtons = new List<Button>();
	List<Button> spellButtons = new List<Button>();
	/// <summary>
	/// Unit i uses unitShortcutKeys[i], so the third unit uses E; Update uses the same index for
	/// both the label and the key check.
	/// </summary>
	KeyCode[] unitShortcutKeys = new KeyCode[] { KeyCode.Q, KeyCode.W, KeyCode.E, KeyCode.R, KeyCode.T, KeyCode.Y };
	KeyCode[] spellShortcutKeys = new KeyCode[] { KeyCode.Z, KeyCode.X, KeyCode.C, KeyCode.V, KeyCode.B, KeyCode.N };

	public GameObject unitsPanel;
	public GameObject spellsPanel;

	/// <summary>
	/// Runs as a coroutine so it can wait one frame at a time for the player singleton, because
	/// everything after the loop reads PlayerHuman.Instance.
	/// </summary>
	IEnumerator Start () {

		if (pausePanel)
			pausePanel.SetActive (false);
		if (gameOverPanel)
			gameOverPanel.SetActive (false);

		Analytics analytics = Analytics.Instance;

		// Wait for player to spawn.
		while (!PlayerHuman.Instance)
			yield return new WaitForEndOfFrame ();

		// Music
		if (PlayerData.Instance.musicOn)
			MasterAudio.UnmutePlaylist ();
		else
			MasterAudio.MutePlaylist ();
		// Assigning isOn raises the toggle's onValueChanged event when the value actually changes.
		foreach (Toggle t in musicToggles)
			t.isOn = PlayerData.Instance.musicOn;

		// SFX
		foreach (MasterAudioGroup mag in FindObjectsOfType<MasterAudioGroup> ())
		{
			// MasterAudio mutes by group name, so the code switches each group found in the scene
			// by its GameObject name.
			if (PlayerData.Instance.sfxOn)
				MasterAudio.UnmuteGroup (mag.transform.name);
			else
				MasterAudio.MuteGroup (mag.transform.name);
		}
		foreach (Toggle t in sfxToggles)
			t.isOn = PlayerData.Instance.sfxOn;

		// Fullscreen
		foreach (Toggle t in fullscreenToggles)
			t.isOn = PlayerData.Instance.fullscreen;
		
		// This subscription sits after the wait because PlayerHuman.Instance is null until the
		// player spawns.
		PlayerHuman.Instance.OnGameOverTargets += OnGameOver;

		// SpawnButton Setup
		if (spawnButton)
		{
			// A spawn button built here gets the same list index as its spawn. Update appends
			// buttons for spawns that are added later.
			foreach (Spawn spawn in PlayerHuman.Instance.spawns)
			{
				CreateSpawnButton (spawn);
			}
		}

		// UnitButton Setup
		if (unitButton && unitsPanel)
		{
			foreach (Unit unit in PlayerHuman.Instance.units)
			{
				CreateUnitButton (unit);
			}
		}

		// SpellButton Setup
		if (spellButton && spellsPanel)
		{
			foreach (Spell spell in PlayerHuman.Instance.spells)
			{
				CreateSpellButton (spell);
			}
		}

		// Greatest distance displays.
		foreach (Text gd in greatestDistances)
			gd.text = PlayerData.Instance.greatestDistance.ToString ("0.#");
		PlayerHuman.Instance.OnNewGreatestDistanceTargets += OnNewGreatestDistance;
	}

	/// <summary>
	/// Does nothing until the player exists. Status texts are refreshed whenever the player exists,
	/// but button upkeep and keyboard input run only while the game is not over.
	/// </summary>
	void Update ()
	{
		if (PlayerHuman.Instance)
		{
			// Resources
			if (playerResources) {
				// Resources are rounded to whole numbers, so 12.6 of 50 shows "RESOURCES: 13/50".
				// In debug mode the text also shows the charge rate and the total spent.
				playerResources.text = "RESOURCES: " + PlayerHuman.Instance.resources.ToString ("0") + "/" + PlayerHuman.Instance.resourcesMax.ToString ("0");
				if (PlayerHuman.Instance.debug)
					playerResources.text += " (" + PlayerHuman.Instance.resourceChargeRate.ToString ("0.00") + ") (" + PlayerHuman.Instance.resourcesSpent.ToString ("0") + ")";
			}

			// Army
			if (playerArmy) {
				// The army counts as full once the count reaches the max. At 10 of 10 the text
				// reads "ARMY: 10/10 MAX" with a red outline, and the label needs an Outline
				// component.
				bool armyFull = PlayerHuman.Instance.army.Count >= PlayerHuman.Instance.armyMax;
				playerArmy.text = "ARMY: " + PlayerHuman.Instance.army.Count + "/" + PlayerHuman.Instance.armyMax + (armyFull ? " MAX" : string.Empty);
				playerArmy.GetComponent<Outline>().effectColor = armyFull ? Color.red : Color.black;
			}

			// King and Castle
			if (playerCastle) {
				// The king part is blank once the king object is gone. Castle health is appended
				// only when enemies can damage the castle, with PlayerData's castle health as the
				// maximum.
				if (PlayerHuman.Instance.king)
					playerCastle.text = "KING: " + PlayerHuman.Instance.king.GetComponent<Health> ().CurrentHealth.ToString ("0") + "/" + PlayerHuman.Instance.king.GetComponent<Health> ().healthMax.ToString ("0");
				else
					playerCastle.text = string.Empty;
				if (PlayerHuman.Instance.enemiesDamageCastle)
					playerCastle.text += " CASTLE: " + PlayerHuman.Instance.castleHealth + "/" + PlayerData.Instance.castleHealth;
			}

			// Gold
			if (playerGold) {
				// The debug suffix divides conquest gold by conquest time to show a rate, so 300
				// gold over 60 shows "(5 g/s)".
				playerGold.text = "GOLD: " + PlayerData.Instance.gold + (PlayerHuman.Instance.debug ? " (" + PlayerHuman.Instance.ConquestGold + ") (" + (PlayerHuman.Instance.ConquestGold / PlayerHuman.Instance.ConquestTime).ToString("0.#") + " g/s)" : string.Empty);
			}

			// Distances
			foreach (Text playerDistance in playerDistances)
				playerDistance.text = PlayerHuman.Instance.transform.position.x.ToString ("0.0");
			
			if (!PlayerHuman.Instance.isGameOver)
			{
				// SpawnButton Setup
				while (spawnButtons.Count < PlayerHuman.Instance.spawns.Count)
				{
					CreateSpawnButton (PlayerHuman.Instance.spawns [spawnButtons.Count]);
				}
				for (int i = 0; i < PlayerHuman.Instance.spawns.Count; i++)
				{
					// Repositions every button each frame so it follows its spawn point on screen
					// as the camera moves.
					PositionSpawnButton (spawnButtons[i], PlayerHuman.Instance.spawns [i]);
				}
				for (int i = 0; i < PlayerHuman.Instance.spawns.Count; i++)
				{
					// Every spawn button offers the currently selected spawnUnit. It is enabled
					// only when resources cover the cost, the army has room and that spawn is
					// ready. With an army of 8, a max of 10 and a unit cost of 3, the total is 11,
					// which is over 10, so the button is disabled and its army text turns red.
					bool hasResources = PlayerHuman.Instance.spawnUnit.resourceCost <= PlayerHuman.Instance.resources;
					bool validUnitCost = PlayerHuman.Instance.army.Count + PlayerHuman.Instance.spawnUnit.unitCost <= PlayerHuman.Instance.armyMax;
					bool spawnReady = PlayerHuman.Instance.spawns [i].IsReady;
					spawnButtons[i].interactable = hasResources && validUnitCost && spawnReady;
					spawnButtons[i].transform.Find ("Unit").GetComponent<Text> ().text = PlayerHuman.Instance.spawnUnit.name;
					spawnButtons[i].transform.Find ("Resources").GetComponent<Text> ().text = PlayerHuman.Instance.spawnUnit.resourceCost.ToString ("0");
					spawnButtons[i].transform.Find ("Resources").GetComponent<Text> ().color = hasResources ? Color.cyan : Color.red;
					spawnButtons[i].transform.Find ("Army").GetComponent<Text> ().text = PlayerHuman.Instance.spawnUnit.unitCost.ToString ("0");
					spawnButtons[i].transform.Find ("Army").GetComponent<Text> ().color = validUnitCost ? Color.green : Color.red;
					// Index 0 is labelled "(1)", matching the Alpha1 key checked below.
					spawnButtons[i].transform.Find ("Shortcut").GetComponent<Text> ().text = "(" + (i + 1).ToString("0") + ")";
				}

				// UnitButton Setup
				for (int i = 0; i < PlayerHuman.Instance.units.Count; i++)
				{
					Unit unit = PlayerHuman.Instance.units [i];
					// Builds a unit button only when the units list has grown past the buttons
					// made so far.
					if (unitButtons.Count <= i)
						CreateUnitButton (unit);
					unitButtons[i].transform.Find ("Unit").GetComponent<Text> ().text = unit.name;
					unitButtons[i].transform.Find ("Shortcut").GetComponent<Text> ().text = "(" + unitShortcutKeys [i].ToString() + ")";
				}

				// SpellButton Setup
				for (int i = 0; i < PlayerHuman.Instance.spells.Count; i++)
				{
					Spell spell = PlayerHuman.Instance.spells [i];
					// The selected spell's label turns cyan. Whether the button is enabled depends
					// only on whether resources cover the cost, not on selection.
					bool selected = spell == PlayerHuman.Instance.Spell;
					bool hasResources = spell.resourceCost <= PlayerHuman.Instance.resources;
					spellButtons[i].interactable = hasResources;
					spellButtons[i].transform.Find ("Spell").GetComponent<Text> ().text = spell.name;
					if (selected)
						spellButtons[i].transform.Find ("Spell").GetComponent<Text> ().color = Color.cyan;
					else
						spellButtons[i].transform.Find ("Spell").GetComponent<Text> ().color = Color.white;
					spellButtons[i].transform.Find ("Resources").GetComponent<Text> ().text = spell.resourceCost.ToString ("0");
					spellButtons[i].transform.Find ("Resources").GetComponent<Text> ().color = hasResources ? Color.cyan : Color.red;
					spellButtons[i].transform.Find ("Shortcut").GetComponent<Text> ().text = "(" + spellShortcutKeys [i].ToString() + ")";

				}

				// SpawnButton input
				for (int i = 0; i < PlayerHuman.Instance.spawns.Count; i++)
				{
					// KeyCode's Alpha values are consecutive, so spawn 0 uses key 1 and spawn 1
					// uses key 2.
					if (Input.GetKeyDown (KeyCode.Alpha1 + i))
						PlayerHuman.Instance.UnitSpawn (PlayerHuman.Instance.spawnUnit, PlayerHuman.Instance.spawns [i]);
				}

				// UnitButton input
				for (int i = 0; i < PlayerHuman.Instance.units.Count; i++)
				{
					// Only changes spawnUnit. The spawn buttons pick up the new name and costs on
					// the next frame.
					if (Input.GetKeyDown (unitShortcutKeys[i]))
						PlayerHuman.Instance.spawnUnit = PlayerHuman.Instance.units [i];
				}

				// SpellButton input
				for (int i = 0; i < PlayerHuman.Instance.spells.Count; i++)
				{
					if (Input.GetKeyDown (spellShortcutKeys[i]))
					{
						// Pressing the selected spell's key clears the selection; any other
						// spell's key selects that spell. OnClickSpell toggles the same way.
						if (PlayerHuman.Instance.Spell != PlayerHuman.Instance.spells [i])
							PlayerHuman.Instance.Spell = PlayerHuman.Instance.spells [i];
						else
							PlayerHuman.Instance.Spell = null;
					}
				}

				// Pausing and resuming.
				if (Input.GetKeyDown (KeyCode.Escape) && pausePanel)
				{
					// Time.timeScale follows the panel's visibility: 0 freezes scaled time while
					// paused and 1 resumes it.
					pausePanel.SetActive (!pausePanel.activeInHierarchy);
					Time.timeScale = pausePanel.activeInHierarchy ? 0.0f : 1.0f;
					MasterAudio.PlaySoundAndForget ("Click");
				}
			}
		}
	}

	/// <summary>
	/// Clones the spawn button prefab under this object and fills its labels from the current
	/// spawnUnit. A null spawn returns before anything is added to the list.
	/// </summary>
	void CreateSpawnButton (Spawn spawn)
	{
		if (!spawn)
			return;
		Button instance = Instantiate (spawnButton, Vector3.zero, Quaternion.identity) as Button;
		spawnButtons.Add (instance);
		instance.transform.SetParent (this.transform);
		// SetParent keeps the world transform by default, so the scale is reset to 1 to undo the
		// parent's scaling.
		instance.transform.localScale = Vector3.one;
		PositionSpawnButton (instance, spawn);
		instance.transform.Find ("Unit").GetComponent<Text> ().text = PlayerHuman.Instance.spawnUnit.name;
		instance.transform.Find ("Resources").GetComponent<Text> ().text = PlayerHuman.Instance.spawnUnit.resourceCost.ToString ("0");
		instance.transform.Find ("Resources").GetComponent<Text> ().color = PlayerHuman.Instance.spawnUnit.resourceCost > PlayerHuman.Instance.resources ? Color.red : Color.cyan;
		instance.transform.Find ("Army").GetComponent<Text> ().text = PlayerHuman.Instance.spawnUnit.unitCost.ToString ("0");
		instance.transform.Find ("Army").GetComponent<Text> ().color = PlayerHuman.Instance.army.Count + PlayerHuman.Instance.spawnUnit.unitCost > PlayerHuman.Instance.armyMax ? Color.red : Color.green;
		// This label has no parentheses. Update rewrites it as "(n)" on its next pass while the
		// game is not over.
		instance.transform.Find ("Shortcut").GetComponent<Text> ().text = (PlayerHuman.Instance.spawns.IndexOf (spawn) + 1).ToString("0");
	}

	/// <summary>
	/// Converts the spawn's world position to screen pixels and keeps x at least 50 px inside each
	/// edge. On an 800 px wide screen, a point at x = 900 is placed at 750. The y value is not
	/// clamped.
	/// </summary>
	void PositionSpawnButton (Button button, Spawn spawn)
	{
		Vector3 screenPoint = Camera.main.WorldToScreenPoint (spawn.transform.position);
		screenPoint.x = Mathf.Clamp (screenPoint.x, 50, Screen.width - 50);
		button.transform.position = screenPoint;
	}

	void CreateUnitButton (Unit unit)
	{
		if (!unit)
			return;
		Button instance = Instantiate (unitButton, Vector3.zero, Quaternion.identity) as Button;
		unitButtons.Add (instance);
		instance.transform.SetParent (unitsPanel.transform);
		instance.transform.localScale = Vector3.one;
		instance.transform.Find ("Unit").GetComponent<Text> ().text = unit.name;
		// The shortcut is read from the button's new list index, so this line depends on the Add
		// above.
		instance.transform.Find ("Shortcut").GetComponent<Text> ().text = unitShortcutKeys [unitButtons.Count - 1].ToString();
	}

	void CreateSpellButton (Spell spell)
	{
		if (!spell)
			return;
		Button instance = Instantiate (spellButton, Vector3.zero, Quaternion.identity) as Button;
		spellButtons.Add (instance);
		instance.transform.SetParent (spellsPanel.transform);
		instance.transform.localScale = Vector3.one;
		instance.transform.Find ("Spell").GetComponent<Text> ().text = spell.name;
		instance.transform.Find ("Resources").GetComponent<Text> ().text = spell.resourceCost.ToString ("0");
		// The shortcut index comes from the list count after the Add, as with unit buttons.
		instance.transform.Find ("Shortcut").GetComponent<Text> ().text = spellShortcutKeys [spellButtons.Count - 1].ToString();
	}

	/// <summary>
	/// Called through PlayerHuman's OnGameOverTargets. Shows the game-over panel and the king's
	/// title, then hides spawn and unit buttons.
	/// </summary>
	public void OnGameOver ()
	{
		if (gameOverPanel)
			gameOverPanel.SetActive (true);

		// Util.ToRoman of kingNumber is appended only when kingNumber is above 1.
		if (kingName)
			kingName.text = "Sir " + PlayerData.Instance.kingName + (PlayerData.Instance.kingNumber > 1 ? " " + Util.ToRoman (PlayerData.Instance.kingNumber) : string.Empty);
		
		if (greatestDistance)
			greatestDistance.text = PlayerData.Instance.greatestDistance.ToString ("0.#");

		// The new-record label shows only if the player's current x exceeds the stored greatest
		// distance.
		if (newGreatestDistance)
			newGreatestDistance.gameObject.SetActive (PlayerHuman.Instance.transform.position.x > PlayerData.Instance.greatestDistance);

		foreach (Button button in spawnButtons)
			button.gameObject.SetActive (false);

		foreach (Button button in unitButtons)
			button.gameObject.SetActive (false);
	}

	public void OnClickPlayAgain ()
	{
		Analytics.Instance.CustomEvent ("onClickConquest", new Dictionary<string, object> {{"sender", "GameOver"}, {"kingNum", PlayerData.Instance.kingNumber}});
		// The scene load completes after this frame, so the click sound on the next line still
		// plays.
		Application.LoadLevel (Application.loadedLevel);
		MasterAudio.PlaySoundAndForget ("Click");
	}

	public void OnClickResume ()
	{
		Time.timeScale = 1.0f;
		if (pausePanel)
			pausePanel.SetActive (false);
		MasterAudio.PlaySoundAndForget ("Click");
	}

	public void OnClickQuit ()
	{
		Analytics.Instance.CustomEvent ("onClickMainMenu", new Dictionary<string, object> {{"sender", "GameOver"}});
		// Resets time to normal before leaving, because pausing may have set it to 0 and timeScale
		// carries across scene loads.
		Time.timeScale = 1.0f;
		MasterAudio.PlaySoundAndForget ("Click");
		PlayerData.Instance.Save ();
		Application.LoadLevel ("MainMenu");
	}

	public void OnClickUpgrades ()
	{
		Analytics.Instance.CustomEvent ("onClickUpgrades", new Dictionary<string, object> {{"sender", "GameOver"}});
		Time.timeScale = 1.0f;
		MasterAudio.PlaySoundAndForget ("Click");
		PlayerData.Instance.Save ();
		Application.LoadLevel ("Upgrades");
	}

	/// <summary>
	/// Maps the clicked clone back to its spawn by list position, ignoring buttons that are not in
	/// the list. It then spawns the unit whose name matches the button's "Unit" label, which is the
	/// spawnUnit shown at the last refresh.
	/// </summary>
	public void OnClickSpawn (Button button)
	{
		if (!button)
			return;
		int i = spawnButtons.IndexOf (button);
		if (i == -1)
			return;
		Spawn spawn = PlayerHuman.Instance.spawns [i];
		Unit unit = PlayerHuman.Instance.units.Find (u => u.name == button.transform.Find ("Unit").GetComponent<Text> ().text);
		PlayerHuman.Instance.UnitSpawn (unit, spawn);
	}

	public void OnClickUnit (Button button)
	{
		if (!button)
			return;
		// List.Find returns null when no unit name matches the label text, and that null is
		// assigned as spawnUnit.
		Unit unit = PlayerHuman.Instance.units.Find (u => u.name == button.transform.Find ("Unit").GetComponent<Text> ().text);
		PlayerHuman.Instance.spawnUnit = unit;
	}

	public void OnClickSpell (Button button)
	{
		if (!button)
			return;
		// Matches spells by GameObject name against the label. Clicking the spell that is already
		// selected clears the selection.
		Spell spell = PlayerHuman.Instance.spells.Find (s => s.gameObject.name == button.transform.Find ("Spell").GetComponent<Text> ().text);
		if (spell != PlayerHuman.Instance.Spell)
			PlayerHuman.Instance.Spell = spell;
		else
			PlayerHuman.Instance.Spell = null;
	}

	public void OnNewGreatestDistance ()
	{
		foreach (GameObject go in onNewGreatestDistanceSetActive)
			go.SetActive (true);
	}

	/// <summary>
	/// Applies the music setting, stores it in PlayerData and saves it in one step.
	/// </summary>
	public void OnToggleMusic (Toggle toggle)
	{
		if (toggle.isOn)
			MasterAudio.UnmutePlaylist ();
		else
			MasterAudio.MutePlaylist ();
		PlayerData.Instance.musicOn = toggle.isOn;
		PlayerData.Instance.Save ();
	}

	public void OnToggleSFX (Toggle toggle)
	{
		// Mutes or unmutes each MasterAudio group in the scene by name, then stores and saves the
		// setting.
		foreach (MasterAudioGroup mag in FindObjectsOfType<MasterAudioGroup> ())
		{
			if (toggle.isOn)
				MasterAudio.UnmuteGroup (mag.transform.name);
			else
				MasterAudio.MuteGroup (mag.transform.name);
		}
		PlayerData.Instance.sfxOn = toggle.isOn;
		PlayerData.Instance.Save ();
	}

	public void OnToggleFullscreen (Toggle toggle)
	{
		// Applies fullscreen straight away and saves the choice, which Start later copies onto the
		// fullscreen toggles.
		Screen.fullScreen = toggle.isOn;
		PlayerData.Instance.fullscreen = toggle.isOn;
		PlayerData.Instance.Save ();
	}
}
