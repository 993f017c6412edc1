// The scenes of the build order, built from the game's classes as the Unity scenes hold them: objects, components, inspector values and wiring. Art is blank.
using System;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes {
	// The objects the screen shows as panels, shown or hidden.
	public static List<GameObject> panels = new List<GameObject>();

	/// <summary>
	/// Each name becomes a MasterAudioGroup child of the scene's MasterAudio object. MasterAudio
	/// finds groups by name, so a sound not listed here plays nothing.
	/// </summary>
	static readonly string[] sounds = { "Click", "Coins Use", "Coin Collect", "Castle Hit", "Sword", "Bow", "Arrow", "Die", "Fireball" };

	/// <summary>
	/// Builds scene index from nothing. It first clears panels, since Panel keeps appending to it,
	/// then adds the audio groups and event system every scene has, then the scene itself. Index 0
	/// is Splash, 1 MainMenu, 2 Game, and any other index Upgrades.
	/// </summary>
	public static void Build(int index) {
		panels.Clear();
		Debug.Log("Scene " + Application.levels[index]);
		GameObject audio = new GameObject("MasterAudio");
		foreach (string sound in sounds)
			Add<MasterAudioGroup>(sound, audio.transform);
		new GameObject("EventSystem").AddComponent<EventSystem>();
		if (index == 0)
			Splash();
		else if (index == 1)
			MainMenu();
		else if (index == 2)
			Game();
		else
			Upgrades();
	}

	static void Splash() {
		GameObject splash = new GameObject("Splash");
		splash.AddComponent<LoadGameLevel>();
		splash.AddComponent<Orientation>();
	}

	/// <summary>
	/// The menu's buttons call its handlers. The upgrade objects get no canvas and no menu, so they
	/// sit at the root with their base price and amount but no buttons.
	/// </summary>
	static void MainMenu() {
		Transform canvas = new GameObject("Canvas").transform;
		MainMenu menu = Add<MainMenu>("MainMenu", canvas);
		menu.kingInput = Add<InputField>("KingName", canvas);
		menu.kingInput.onEndEdit.AddPersistentListener(menu, "OnEditKingName");
		Button(canvas, "Play", menu, "OnClickPlay");
		Button(canvas, "Upgrades", menu, "OnClickUpgrades");
		Button(canvas, "Feedback", menu, "OnClickFeedback");
		menu.upgradesPanel = Panel("UpgradesPanel", canvas);
		menu.feedbackPanel = Panel("FeedbackPanel", canvas);
		menu.upgradesDot = Panel("UpgradesDot", canvas);
		CreateUpgrades(null, null);
	}

	static void Upgrades() {
		Transform canvas = new GameObject("Canvas").transform;
		UpgradesMenu menu = Add<UpgradesMenu>("UpgradesMenu", canvas);
		menu.playerGold = Add<Text>("Gold", menu.transform);
		menu.playerResourcesMax = Add<Text>("ResourcesMax", menu.transform);
		menu.playerResourcesRecharge = Add<Text>("ResourcesRecharge", menu.transform);
		menu.playerResourcesStart = Add<Text>("ResourcesStart", menu.transform);
		menu.playerArmySize = Add<Text>("ArmySize", menu.transform);
		menu.playerCastleHealth = Add<Text>("CastleHealth", menu.transform);
		menu.playerKingHealth = Add<Text>("KingHealth", menu.transform);
		CreateUpgrades(canvas, menu);
		Button(canvas, "Quit", menu, "OnClickQuit");
		Button(canvas, "Play", menu, "OnClickPlay");
	}

	// One object per kind of upgrade; in the Upgrades scene each is a button with its price.
	static void CreateUpgrades(Transform canvas, UpgradesMenu menu) {
		// Each upgrade gets goldBase and amount, for example castle 10 and 5, army size 15 and 1,
		// and resource speed 20 and 0.5.
		Upgrade(canvas, menu, Add<UpgradeCastle>("UpgradeCastle", canvas), 10, 5);
		Upgrade(canvas, menu, Add<UpgradeArmySize>("UpgradeArmySize", canvas), 15, 1);
		Upgrade(canvas, menu, Add<UpgradeResourceCapacity>("UpgradeResourceCapacity", canvas), 10, 5);
		Upgrade(canvas, menu, Add<UpgradeResourceSpeed>("UpgradeResourceSpeed", canvas), 20, 0.5f);
		UpgradeResourceStart start = Add<UpgradeResourceStart>("UpgradeResourceStart", canvas);
		start.clampToResourceMax = true;
		Upgrade(canvas, menu, start, 10, 5);
		Upgrade(canvas, menu, Add<UpgradeKingHealth>("UpgradeKingHealth", canvas), 10, 25);
		UpgradeSpell spell = Add<UpgradeSpell>("UpgradeSpell", canvas);
		// The spell upgrade starts at level -1 with amount 0 and carries the shared fireball
		// prefab.
		spell.level = -1;
		spell.spell = Prefabs.Spell;
		Upgrade(canvas, menu, spell, 20, 0);
	}

	static void Upgrade(Transform canvas, UpgradesMenu menu, Upgrade upgrade, int goldBase, float amount) {
		upgrade.goldBase = goldBase;
		upgrade.amount = amount;
		// Without a menu, only the values are set.
		if (!menu)
			return;
		upgrade.button = upgrade.gameObject.AddComponent<Button>();
		// Purchase is wired before OnPurchaseUpgrade, and UnityEvent calls persistent listeners in
		// the order they were added, so the menu sees the upgrade after it is bought.
		upgrade.button.onClick.AddPersistentListener(upgrade, "Purchase");
		upgrade.button.onClick.AddPersistentListener(menu, "OnPurchaseUpgrade", upgrade);
		upgrade.price = Add<Text>("Price", upgrade.transform);
	}

	/// <summary>
	/// Creates an object named name under parent (a null parent gives a root object) and returns
	/// the component added to it.
	/// </summary>
	static T Add<T>(string name, Transform parent) where T : Component {
		GameObject g = new GameObject(name);
		g.transform.SetParent(parent);
		return g.AddComponent<T>();
	}

	static Button Button(Transform parent, string name, UnityEngine.Object target, string method, UnityEngine.Object argument = null) {
		Button button = Add<Button>(name, parent);
		button.onClick.AddPersistentListener(target, method, argument);
		return button;
	}

	static GameObject Panel(string name, Transform parent) {
		GameObject panel = new GameObject(name);
		panel.transform.SetParent(parent);
		panels.Add(panel);
		return panel;
	}
}
