/*
 * At the fire event, damages the owner's combat target if it lies within rangeMin to rangeMax of
 * firePoint and inside attackArc of firePoint's forward. It then spawns the hit effect matching
 * the target's health material, falling back to the Default material's effect.
 */
using UnityEngine;
using System.Collections.Generic;

public class WeaponMelee : Weapon
{
	public float damage=10;
	public float damagePerSecond;
	public float damageDuration;
	public float knockback;
	public float stuntime;

	public List<HitEffect> hitEffects = new List<HitEffect>();

	// Use this for initialization
	public override void Start()
	{
		base.Start();
	}

	// Update is called once per frame
	public override void Update()
	{
		base.Update();
	}

	protected override bool OnFire()
	{
		if (!base.OnFire())
			return false;

		if (!unit || !unit.CombatTarget)
			return false;

		// Range and arc are checked again at impact, since the target may have moved or the unit
		// turned since Combat chose to fire. Here both range ends are inclusive.
		float distance = Vector3.Distance(firePoint.position, unit.CombatTarget.transform.position);
		Vector3 combatDir = firePoint.forward;
		float combatAngle = Vector3.Angle(combatDir, (unit.CombatTarget.transform.position - firePoint.position).normalized);

		if (distance >= rangeMin && distance <= rangeMax && combatAngle <= attackArc)
		{
			Vector3 hit = unit.CombatTarget.GetComponent<Collider>().ClosestPointOnBounds(firePoint.position);
			// hitDir points from the target toward the attacker, so the effect faces the attacker;
			// the effect is parented to the target so it follows it.
			Vector3 hitDir = (firePoint.position - unit.CombatTarget.transform.position).normalized;

			HitEffect he = null;

			Health health = unit.CombatTarget.GetComponent<Health>();
			if (health)
			{
				health.Damage(new Health.DamageInfo(damage, unit, hit, hitDir, firePoint.forward, knockback, stuntime, damagePerSecond, damageDuration, true));

				he = hitEffects.Find(e => e.material == health.healthMaterial);
			}

			if (he == null)
				he = hitEffects.Find(e => e.material == Health.HealthMaterial.Default);

			if (he != null && he.hitEffect)
			{
				GameObject go = Instantiate(he.hitEffect, hit, Quaternion.LookRotation(hitDir)) as GameObject;
				go.transform.SetParent(unit.CombatTarget.transform);
			}
		}
		else if (debug)
		{
			Debug.Log(name + " missed " + unit.CombatTarget.name + " distance=" + distance + " rangeMin=" + rangeMin + " rangeMax=" + rangeMax + " angle= " + combatAngle + " attackArc=" + attackArc);
		}

		return true;
	}
}
