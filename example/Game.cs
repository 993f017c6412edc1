// The Game scene and the game's prefabs and Resources.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes {
	/// <summary>
	/// Builds the play scene: an overhead camera, the enemy side, the human side with its king, the
	/// world and its tile prefabs, then the GUI. The player is built before Prefabs.Tiles, which
	/// wires each coin's click to it.
	/// </summary>
	static void Game() {
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		// Looking straight down from 20 up. CameraController keeps this position as its offset, so
		// the view stays 6 further along x than the player.
		camera.transform.position = new Vector3(6, 20, 0);
		camera.transform.rotation = Quaternion.Euler(90, 0, 0);
		camera.AddComponent<Camera>().orthographicSize = 7;
		camera.AddComponent<CameraController>();

		PlayerAI ai = Side<PlayerAI>("PlayerAI", "Enemy", -1);
		// Each prefab here is also registered in Resources.assets under its name. The archer is
		// the ranged one.
		ai.units.AddRange(new[] { Prefabs.Unit("Goblin", "Enemy", false), Prefabs.Unit("Archer", "Enemy", true) });
		ai.resourcesStart = 0;
		ai.resourceChargeRate = 0.5f;
		ai.thinkTimeMin = 2;
		ai.thinkTimeMax = 4;

		PlayerHuman player = Side<PlayerHuman>("Player", "Player", 1);
		// A trigger box on the player that is 1 wide in x and spans y 1 to 3 and z -10 to 10, so
		// it covers all three lanes at z 3, 0 and -3. Coin clicks reuse its OnTriggerEnter.
		Collider trigger = player.gameObject.AddComponent<Collider>();
		trigger.isTrigger = true;
		trigger.center = new Vector3(0, 2, 0);
		trigger.size = new Vector3(1, 2, 20);
		player.units.AddRange(new[] { Prefabs.Unit("Knight", "Player", false), Prefabs.Unit("Pikeman", "Player", false) });
		// One bit per layer, OR'd together, so the player's clicks can hit both ground and coins.
		player.clickLayers = Layer("Ground") | Layer("Coin");
		player.followSpeed = 2;
		player.flagPrefab = GameObject.Asset("Flag");
		// The king is a child of the player, so it moves with it, and stands at z -6 beside the
		// lanes. Its alert panel is recorded in panels, like every Panel.
		player.king = new GameObject("King");
		player.king.tag = "Player";
		player.king.layer = LayerMask.NameToLayer("Player");
		player.king.transform.SetParent(player.transform);
		player.king.transform.position = new Vector3(0, 0, -6);
		player.king.AddComponent<Collider>().center = new Vector3(0, 1, 0);
		player.king.AddComponent<Health>().healthMaterial = Health.HealthMaterial.King;
		player.king.AddComponent<TargetAlert>().alert = Panel("Alert", player.king.transform);

		World world = new GameObject("World").AddComponent<World>();
		world.tilePrefabs = Prefabs.Tiles(player);
		world.milestonePrefab = GameObject.Asset("Milestone");
		world.milestonePrefab.AddComponent<Milestone>();
		Add<Light>("Light", world.milestonePrefab.transform);

		Gui();
	}

	/// <summary>
	/// Creates one side: an object tagged and layered with the side's name and turned to face the
	/// sign of facing along x. It holds T and three Spawn children, which are added to
	/// player.spawns.
	/// </summary>
	static T Side<T>(string name, string side, float facing) where T : Player {
		GameObject g = new GameObject(name);
		g.tag = side;
		g.layer = LayerMask.NameToLayer(side);
		g.transform.forward = new Vector3(facing, 0, 0);
		T player = g.AddComponent<T>();
		for (int lane = 1; lane <= 3; lane++) {
			Spawn spawn = Add<Spawn>("Spawn " + lane, g.transform);
			spawn.tag = side;
			// Lanes 1, 2 and 3 give z = 3, 0 and -3, so spawns[0] is the lane at z 3.
			spawn.transform.position = new Vector3(0, 0, 6 - 3 * lane);
			player.spawns.Add(spawn);
		}
		return player;
	}

	/// <summary>
	/// Turns a layer name into a one-bit mask: layer 8 gives 1 &lt;&lt; 8 = 256.
	/// </summary>
	static int Layer(string name) {
		return 1 << LayerMask.NameToLayer(name);
	}

	/// <summary>
	/// The pause panel is built before the toggles, since Toggle puts each one under
	/// gui.pausePanel.
	/// </summary>
	static void Gui() {
		Transform canvas = new GameObject("Canvas").transform;
		GuiManager gui = Add<GuiManager>("GuiManager", canvas);
		gui.playerResources = Add<Text>("Resources", canvas);
		gui.playerArmy = Add<Text>("Army", canvas);
		gui.playerArmy.gameObject.AddComponent<Outline>();
		gui.playerCastle = Add<Text>("KingCastle", canvas);
		gui.playerGold = Add<Text>("Gold", canvas);
		gui.playerDistances = new[] { Add<Text>("Distance", canvas) };
		gui.greatestDistances = new[] { Add<Text>("Best", canvas) };
		gui.onNewGreatestDistanceSetActive = new[] { Panel("NewRecord", canvas) };
		gui.onNewGreatestDistanceSetActive[0].SetActive(false);
		gui.unitsPanel = new GameObject("UnitsPanel");
		gui.unitsPanel.transform.SetParent(canvas);
		gui.spellsPanel = new GameObject("SpellsPanel");
		gui.spellsPanel.transform.SetParent(canvas);
		gui.spawnButton = Template(gui, "Lane", "OnClickSpawn", "Unit", "Resources", "Army", "Shortcut");
		gui.unitButton = Template(gui, "UnitType", "OnClickUnit", "Unit", "Shortcut");
		gui.spellButton = Template(gui, "SpellType", "OnClickSpell", "Spell", "Resources", "Shortcut");

		gui.pausePanel = Panel("PausePanel", canvas);
		Button(gui.pausePanel.transform, "Resume", gui, "OnClickResume");
		Button(gui.pausePanel.transform, "Quit", gui, "OnClickQuit");
		gui.musicToggles = new[] { Toggle(gui, "Music", "OnToggleMusic") };
		gui.sfxToggles = new[] { Toggle(gui, "SFX", "OnToggleSFX") };
		gui.fullscreenToggles = new[] { Toggle(gui, "Fullscreen", "OnToggleFullscreen") };

		gui.gameOverPanel = Panel("GameOverPanel", canvas);
		gui.kingName = Add<Text>("KingName", gui.gameOverPanel.transform);
		gui.greatestDistance = Add<Text>("GreatestDistance", gui.gameOverPanel.transform);
		gui.newGreatestDistance = Add<Text>("NewGreatestDistance", gui.gameOverPanel.transform);
		gui.newGreatestDistance.text = "NEW GREATEST DISTANCE!";
		Button(gui.gameOverPanel.transform, "Upgrades", gui, "OnClickUpgrades");
		Button(gui.gameOverPanel.transform, "Quit", gui, "OnClickQuit");
		Button(gui.gameOverPanel.transform, "PlayAgain", gui, "OnClickPlayAgain");
	}

	// A button prefab with the named texts that GuiManager looks up; its click passes the button itself.
	static Button Template(GuiManager gui, string name, string method, params string[] texts) {
		Button button = GameObject.Asset(name).AddComponent<Button>();
		button.onClick.AddPersistentListener(gui, method, button);
		foreach (string text in texts)
			Add<Text>(text, button.transform);
		return button;
	}

	static Toggle Toggle(GuiManager gui, string name, string method) {
		Toggle toggle = Add<Toggle>(name, gui.pausePanel.transform);
		toggle.onValueChanged.AddPersistentListener(gui, method, toggle);
		return toggle;
	}
}

public static class Prefabs {
	/// <summary>
	/// The fireball is created on the first read of Spell and reused by every later read while it
	/// lives.
	/// </summary>
	static Spell spell;
	// The spell that UpgradeSpell saves by name and the Game scene loads from Resources.
	public static Spell Spell {
		get {
			// This is Unity's null test, so a cached spell that has been destroyed counts as
			// missing and is built again.
			if (!spell) {
				spell = GameObject.Asset("Fireball").AddComponent<Spell>();
				spell.resourceCost = 5;
				spell.spellIndicator = GameObject.Asset("FireballIndicator");
				spell.spellEffect = GameObject.Asset("FireballEffect");
				spell.spellEffect.AddComponent<SoundEffect>().soundEffect = "Fireball";
				spell.spellEffect.AddComponent<Lifetime>().lifetime = 2;
				Resources.assets[spell.name] = spell.gameObject;
			}
			return spell;
		}
	}

	// A unit as Unity holds it: controller, health bar, weapon, and a model whose attack state fires the weapon.
	public static Unit Unit(string name, string side, bool ranged) {
		// Creates and registers the named asset. The private overload, which does the rest, also
		// equips the units placed on tiles, and those stay unregistered.
		GameObject g = GameObject.Asset(name);
		Resources.assets[name] = g;
		return Unit(g, side, ranged);
	}

	static Unit Unit(GameObject g, string side, bool ranged) {
		g.tag = side;
		g.layer = LayerMask.NameToLayer(side);
		Unit unit = g.AddComponent<Unit>();
		// Targets the other side's layer: side Player targets Enemy, and any other side targets
		// Player.
		unit.enemies = 1 << LayerMask.NameToLayer(side == "Player" ? "Enemy" : "Player");
		unit.walkSpeed = 2;
		unit.runSpeed = 4;
		unit.advanceDistance = 8;
		unit.chargeDistance = 3;
		unit.reactionTime = 0.5f;
		unit.onDieAudio = "Die";
		unit.stunIndicator = Child(g, "Stunned").gameObject;
		unit.dpsIndicator = Child(g, "Burning").gameObject;
		Health health = g.AddComponent<Health>();
		health.healthMaterial = Health.HealthMaterial.Flesh;
		health.healthSlider = Child(g, "HealthBar").gameObject.AddComponent<Slider>();
		health.healthSlider.gameObject.AddComponent<CanvasGroup>();
		// The bow reaches 6 while the unit picks targets within 7.
		if (ranged) {
			WeaponProjectile bow = g.AddComponent<WeaponProjectile>();
			bow.rangeMax = 6;
			unit.targetRange = 7;
			bow.attackArc = 10;
			bow.rateOfFire = 1.5f;
			bow.attackAudioName = "Bow";
			bow.fireProjectileAudio = "Arrow";
			bow.projectile = GameObject.Asset("Arrow");
			bow.projectile.AddComponent<Projectile>();
			bow.projectile.AddComponent<Renderer>();
		} else {
			WeaponMelee sword = g.AddComponent<WeaponMelee>();
			sword.attackArc = 30;
			sword.attackAudioName = "Sword";
			sword.damage = 20;
			// Player melee sets knockback 2 and stuntime 0.5; enemy melee sets damagePerSecond 5
			// and damageDuration 3 instead.
			if (side == "Player") {
				sword.knockback = 2;
				sword.stuntime = 0.5f;
			} else {
				sword.damagePerSecond = 5;
				sword.damageDuration = 3;
			}
		}
		Transform model = Child(g, "Model");
		Animator animator = model.gameObject.AddComponent<Animator>();
		animator.events.Add(new Animator.Event { state = "Attack", time = 0.3f, function = "NewEvent", argument = "OnFire" });
		model.gameObject.AddComponent<UnitAnimation>().unit = unit;
		return unit;
	}

	static Transform Child(GameObject parent, string name) {
		Transform child = new GameObject(name).transform;
		child.SetParent(parent.transform);
		return child;
	}

	// The tiles of the world: plain ground first, then ground with what lies on it.
	public static GameObject[] Tiles(PlayerHuman player) {
		List<GameObject> tiles = new List<GameObject>();
		// There are six kinds, 0 to 5. Kind 0 is plain ground, and kinds 1 to 5 add three coins.
		// Kind 2 also adds a spawn, 3 a bowman dummy, 4 one knight and 5 two goblins. World lays
		// tilePrefabs[0] where the player starts.
		for (int kind = 0; kind < 6; kind++) {
			GameObject tile = GameObject.Asset("Tile");
			Transform ground = Child(tile, "Ground");
			ground.gameObject.layer = LayerMask.NameToLayer("Ground");
			Collider collider = ground.gameObject.AddComponent<Collider>();
			// The ground box spans x 0 to 20 and z -10 to 10 with its top at y 0, matching the
			// 20-long tiles World lays end to end.
			collider.center = new Vector3(10, -0.5f, 0);
			collider.size = new Vector3(20, 1, 20);
			// Coins sit at (4,0,4), (9,0,0) and (14,0,-4): one per lane, stepping along x.
			if (kind > 0)
				for (int i = 0; i < 3; i++)
					Coin(tile, player, new Vector3(4 + 5 * i, 0, 4 - 4 * i));
			// Places a spawn at (12,0,6), tagged Player, with a collider raised 1.
			if (kind == 2)
				Place(tile, "Spawn", "Player", new Vector3(12, 0, 6)).AddComponent<Spawn>().gameObject.AddComponent<Collider>().center = Vector3.up;
			if (kind == 3) {
				GameObject dummy = Place(tile, "Bowman", "Player", new Vector3(12, 0, 0));
				// The dummy holds the Bowman unit prefab, registered by name, and a bare Health.
				dummy.AddComponent<UnitDummy>().unit = Unit("Bowman", "Player", true);
				dummy.AddComponent<Health>();
			}
			// Places kind - 3 units: none up to kind 3, one knight at z 3 for kind 4, and goblins
			// at z 3 and -3 for kind 5. Each faces -x and is equipped as a melee unit of the tag
			// Place gave it.
			for (int i = 0; i < kind - 3; i++) {
				GameObject unit = Place(tile, kind == 4 ? "Knight" : "Goblin", kind == 4 ? "Player" : "Enemy", new Vector3(15, 0, 3 - 6 * i));
				unit.transform.forward = -Vector3.right;
				Unit(unit, unit.tag, false);
			}
			tiles.Add(tile);
		}
		return tiles.ToArray();
	}

	static GameObject Place(GameObject tile, string name, string side, Vector3 position) {
		Transform t = Child(tile, name);
		t.gameObject.tag = side;
		t.position = position;
		return t.gameObject;
	}

	// A coin on the Coin layer; a click on it collects it as the player's trigger does.
	static void Coin(GameObject tile, PlayerHuman player, Vector3 position) {
		Transform coin = Child(tile, "Coin");
		coin.gameObject.layer = LayerMask.NameToLayer("Coin");
		coin.position = position;
		coin.gameObject.AddComponent<Coin>();
		Collider collider = coin.gameObject.AddComponent<Collider>();
		// A trigger raised 1, on the Coin layer that the player's click mask includes.
		collider.isTrigger = true;
		collider.center = Vector3.up;
		coin.gameObject.AddComponent<Clickable>().onClick.AddPersistentListener(player, "OnTriggerEnter", collider);
	}
}
