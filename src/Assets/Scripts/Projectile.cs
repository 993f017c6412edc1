/*
 * Moves forward each frame, sphere-casting ahead by this frame's step so that hits are found
 * before moving. On a hit it damages any Health, spawns the effect that matches the material or
 * the Default one, hides itself and stops.
 */
using System.Collections.Generic;
using UnityEngine;

public class Projectile : MonoBehaviour {
	public bool debug;

	public float damage = 10.0f;
	public float speed = 10.0f;
	public List<Weapon.HitEffect> hitEffects = new List<Weapon.HitEffect>();
	public float damagePerSecond;
	public float damageDuration;
	
	Unit unit;
	public Unit Unit { 
		get { return unit; }
		// Copies the owner's enemy mask. Without an owner the mask stays 0 and the cast hits
		// nothing.
		set { 
			unit = value;
			if (unit)
				enemies = unit.enemies;
		}
	}
	
	LayerMask enemies = 0;

	void Start()
	{
		// Removed after ten seconds even if nothing is hit.
		Destroy(gameObject, 10.0f);
	}

	void Update()
	{
		RaycastHit hitInfo;
		if (Physics.SphereCast(transform.position, 0.5f, transform.forward, out hitInfo, speed * Time.deltaTime, enemies)) {
			Weapon.HitEffect hitEffect = null;

			Health health = hitInfo.collider.GetComponent<Health>();
			if (health) {
				health.Damage(new Health.DamageInfo(damage, unit, hitInfo.point, hitInfo.normal, transform.forward, 0.0f, 0.0f, damagePerSecond, damageDuration));
				if (debug) Debug.Log(name + " hit " + hitInfo.collider.name + " for " + damage + " health");
				// Falls back to the Default effect below when no effect matches.
				hitEffect = hitEffects.Find(he => { return he.material == health.healthMaterial; });
			}

			if (hitEffect == null) {
				hitEffect = hitEffects.Find(he => { 
					return he.material == Health.HealthMaterial.Default; 
				});
			}

			if (hitEffect != null && hitEffect.hitEffect) {
				Instantiate(hitEffect.hitEffect, hitInfo.point, Quaternion.LookRotation(hitInfo.normal));
			}

			ParticleSystem[] particleSystems = GetComponentsInChildren<ParticleSystem>();
			foreach (ParticleSystem ps in particleSystems)
				ps.enableEmission = false;

			Renderer[] rends = GetComponentsInChildren<Renderer>();
			foreach (Renderer rend in rends)
				rend.enabled = false;

			// make sure particles have a chance to destroy naturally
			Destroy(gameObject, 5.0f);
			
			// Disabling stops further casts and movement while particles fade.
			enabled = false;
		}
		else {
			transform.position += transform.forward * speed * Time.deltaTime;
		}
	}
}
