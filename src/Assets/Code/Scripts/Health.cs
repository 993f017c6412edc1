/*
 * Tracks hit points for a unit or object, applies direct and damage-over-time hits, spawns hit and
 * death effects, and drives an optional health bar. Damage is the single entry point. It lowers
 * health, fires OnDamage or OnDie through SendMessage, and queues timed damage. Update drains that
 * queue each frame as small untimed hits. The bar is hidden at Start, shown at full opacity while
 * health is below max, and fades out once health is full again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class Health : MonoBehaviour {

	public bool debug = false;

	public enum HealthMaterial {
		Default,
		Flesh,
		Armor,
		King
	}
	public HealthMaterial healthMaterial = HealthMaterial.Default;

	public GameObject hitEffect;
	public GameObject[] dieEffects;

	public Slider healthSlider;
	public float healthMax = 100.0f;
	/// <summary>
	/// Starts at healthMax in Awake and is kept within 0..healthMax by Damage; zero means dead.
	/// </summary>
	private float health;
	public float CurrentHealth {
		get {
			return health;
		}
		set {
			// Caps at healthMax; no lower bound is applied here.
			health = Mathf.Min(value, healthMax);
		}
	}

	public Unit Unit {
		get;
		internal set;
	}
	
	void Awake () {
		health = healthMax;
	}

	// Use this for initialization
	void Start () {
		Unit = GetComponent<Unit>();

		if (healthSlider)
			healthSlider.GetComponent<CanvasGroup>().alpha = 0.0f;
	}
	
	/// <summary>
	/// Active timed-damage entries; each keeps its remaining damageDuration, which Update reduces.
	/// </summary>
	private List<DamageInfo> damageOverTimes = new List<DamageInfo>();
	// Update is called once per frame
	void Update () {
		UpdateHealthSlider();

		foreach (DamageInfo dot in damageOverTimes) {
			// Each tick is a new hit with damagePerSecond and duration zero, so Damage never adds
			// it to this list while the list is being iterated. Example: 20 per second at 0.05 s
			// per frame deals 1 per frame.
			Damage(new DamageInfo(dot.damagePerSecond * Time.deltaTime, null, transform.position, transform.forward, -transform.forward, 0.0f, 0.0f, 0.0f, 0.0f, false));
			dot.damageDuration -= Time.deltaTime;
		}
		damageOverTimes.RemoveAll(dot => dot.damageDuration <= 0);

		if (Unit && Unit.dpsIndicator)
			Unit.dpsIndicator.SetActive(damageOverTimes.Count > 0);
	}

	public class DamageInfo {
		public Unit attacker;
		public float damage = 10.0f;
		public Vector3 position = Vector3.zero;
		public Vector3 normal = Vector3.forward;
		public Vector3 direction = Vector3.back;
		public float knockback = 0;
		public float stuntime = 0;
		public float damagePerSecond = 0;
		public float damageDuration = 0;
		public bool showHitEffect = true;

		public DamageInfo(float _damage, Unit _attacker, Vector3 _position, Vector3 _normal, Vector3 _direction, float _knockback, float _stuntime, float _damagePerSecond, float _damageDuration, bool _showHitEffect = true) {
			damage = _damage;
			attacker = _attacker;
			position = _position;
			normal = _normal;
			direction = _direction;
			knockback = _knockback;
			stuntime = _stuntime;
			damagePerSecond = _damagePerSecond;
			damageDuration = _damageDuration;
			showHitEffect = _showHitEffect;
		}
	}
	public void Damage(DamageInfo damageInfo) {
		if (damageInfo == null)
			return;

		if (debug)
			Debug.Log(name + " hit by " + (damageInfo.attacker ? damageInfo.attacker.name : "UNKNOWN") + " for " + damageInfo.damage + " health!");

		// The hit effect spawns even on an already dead target, since the zero-health check comes
		// after it.
		if (damageInfo.damage > 0 && damageInfo.showHitEffect && hitEffect)
			Instantiate(hitEffect, damageInfo.position, Quaternion.LookRotation(damageInfo.normal));

		// Already dead?
		if (health == 0)
			return;

		// Take the damage.
		if (health != -1)
			health = Mathf.Clamp(health - damageInfo.damage, 0, healthMax);

		// Example: health 30, healthMax 100 and damage 50 clamp to 0 and take this branch; later
		// hits return early at the zero check.
		if (health <= 0) {		// DEAD!
			foreach (GameObject dieEffect in dieEffects) {
				GameObject debrisInstance = Instantiate(dieEffect, transform.position, transform.rotation) as GameObject;

				// Add random toss.
				Rigidbody debrisRigidbody = debrisInstance.GetComponent<Rigidbody>();
				if (debrisRigidbody && !debrisRigidbody.isKinematic) {
					Vector3 randomDirection = Random.onUnitSphere;
					// Folding y to positive keeps the toss in the upper hemisphere.
					randomDirection.y = Mathf.Abs(randomDirection.y);
					debrisRigidbody.AddForce(randomDirection * 200);
				}
			}

			SendMessage("OnDie", damageInfo, SendMessageOptions.DontRequireReceiver);

			if (healthSlider)
				healthSlider.gameObject.SetActive(false);

			GameObject t = World.Instance.GetTileAtPosition(transform.position);
			if (t != null)
				transform.SetParent(t.transform);
		} else {
			SendMessage("OnDamage", damageInfo, SendMessageOptions.DontRequireReceiver);

			UpdateHealthSlider();
		}

		// A damagePerSecond of -1 clears every queued timed effect instead of adding one.
		if (damageInfo.damagePerSecond > 0 && damageInfo.damageDuration > 0) {
			damageOverTimes.Add(damageInfo);
		} else if (damageInfo.damagePerSecond == -1) {
			damageOverTimes.Clear ();
		}
	}

	void UpdateHealthSlider() {
		if (healthSlider) {
			float healthRatio = health/healthMax;
			healthSlider.value = healthRatio;

			// At full health the bar loses alpha by deltaTime on each call, taking about one
			// second to go from opaque to hidden.
			if (healthRatio == 1) {
				if (healthSlider.GetComponent<CanvasGroup>().alpha > 0)
					healthSlider.GetComponent<CanvasGroup>().alpha -= Time.deltaTime;
			}
			else
				healthSlider.GetComponent<CanvasGroup>().alpha = 1;
		}
	}

	public bool IsAlive() {
		return CurrentHealth != 0;
	}
	static public bool IsAlive(GameObject g) {
		if (!g)
			return false;

		Health health = g.GetComponent<Health>();
		if (!health)
			return false;

		return health.IsAlive();
	}
}
