/*
 * Persisted player progress and settings, kept as one shared object. Instance loads it lazily from
 * the PlayerData key in PlayerPrefs as LitJson, and falls back to defaults when the key is empty
 * or parsing yields null. Save writes it back.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;

public class PlayerData {
	[JsonIgnore]
	private static PlayerData instance = null;
	[JsonIgnore]
	public static PlayerData Instance {
		get {
			if (instance == null) {
				string playerDataJson = PlayerPrefs.GetString("PlayerData", string.Empty);
				if (!string.IsNullOrEmpty(playerDataJson))
					instance = JsonMapper.ToObject<PlayerData>(playerDataJson);

				if (instance == null)
					instance = new PlayerData();
			}

			return instance;
		}
	}
	
	public string kingName = "William";
	public float kingHealth = 100.0f;

	public int kingNumber = 0;

	public float resourceStart = 0;
	public float resources = 10;
	public float resourceRecharge = 1.0f;
	public float greatestDistance = 0;
	public int armySize = 5;
	public int castleHealth = 10;
	public int gold = 20;

	public Dictionary<string, int> upgradeLevels = new Dictionary<string, int>();
	public List<string> spells = new List<string>();

	public bool musicOn = true;
	public bool sfxOn = true;
	public bool fullscreen = false;

	public PlayerData() { }

	public void Save() {
		string playerDataString = ToJson();

		PlayerPrefs.SetString("PlayerData", playerDataString);
		PlayerPrefs.Save();
	}

	public string ToJson() {
		// Serializes the shared instance, not the receiver.
		return JsonMapper.ToJson(instance);
	}
}
