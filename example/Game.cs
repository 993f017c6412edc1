// The Game scene and the game's prefabs and Resources.
using UnityEngine;

public static partial class Scenes {
	static void Game() {
	}
}

public static class Prefabs {
	static Spell spell;
	// The spell that UpgradeSpell saves by name and the Game scene loads from Resources.
	public static Spell Spell {
		get {
			if (!spell) {
				spell = GameObject.Asset("Fireball").AddComponent<Spell>();
				Resources.assets[spell.name] = spell.gameObject;
			}
			return spell;
		}
	}
}
