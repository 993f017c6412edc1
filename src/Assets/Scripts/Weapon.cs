/*
 * Base for unit weapons. Fire starts DoFire, which marks the weapon busy, plays a random attack
 * animation and sound, and clears the flag after rateOfFire seconds. The hit itself happens when
 * NewEvent gets OnFire while the weapon is still firing: firePoint is aimed at the owner's combat
 * target for the subclass's OnFire, and its rotation is restored afterwards. Interrupt cancels a
 * shot and frees the weapon at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using DarkTonic.MasterAudio;

public abstract class Weapon : MonoBehaviour
{
	[Serializable]
	public class HitEffect
	{
		public Health.HealthMaterial material;
		public GameObject hitEffect;
	}

	public bool debug;

	public bool isReady { get { return !firing; } }

	public float rangeMin;
	public float rangeMax = 2;
	public float attackArc = 5;
	public float rateOfFire = 1;

	public string animationName = "Attack";
	public string[] animationNames = new string[] { "Attack" };
	public string attackAudioName;
	public float attackAudioDelay;

	public Transform firePoint;

	protected Unit unit;
	protected bool firing;
	private Animator animator;

	// Use this for initialization
	public virtual void Start()
	{
		// A firePoint is created at the weapon's origin when none is assigned, so subclasses can
		// rely on firePoint.
		if (!firePoint)
		{
			GameObject go = new GameObject("FirePoint");
			go.transform.SetParent(transform);
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;
			firePoint = go.transform;
		}

		unit = GetComponent<Unit>();
		if (!unit)
		{
			unit = transform.GetComponentInParent<Unit>();
		}
		if (unit)
		{
			animator = unit.GetComponentInChildren<Animator>();
		}
	}

	public virtual void Update()
	{
	}

	public void Fire()
	{
		if(!firing)
			StartCoroutine(DoFire());
	}

	public void Interrupt()
	{
		StopAllCoroutines();
		firing = false;
	}

	IEnumerator DoFire()
	{
		firing = true;

		// animationName is overwritten with a random pick from animationNames whenever that array
		// is not empty.
		if (animator && !string.IsNullOrEmpty(animationName))
		{
			animationName = (animationNames.Length > 0 ? animationNames[UnityEngine.Random.Range(0, animationNames.Length)] : animationName);

			if (debug)
				Debug.Log(unit.name + " playing " + animationName);

			animator.Play(animationName);
		}

		MasterAudio.PlaySound3DAndForget(attackAudioName, transform, false, 1.0f, null, attackAudioDelay);

		yield return new WaitForSeconds(rateOfFire);

		firing = false;
	}

	public void NewEvent(string eventName)
	{
		if (eventName == "OnFire")
		{
			if (firing && unit && unit.CombatTarget)
			{
				if (firePoint != transform)
					firePoint.LookAt(unit.CombatTarget.transform);

				OnFire();

				if(firePoint!=transform)
					firePoint.rotation = transform.rotation;
			}
		}
	}

	public void OnDie(Health.DamageInfo damageInfo)
	{
		Interrupt();
		enabled = false;
	}

	/// <summary>
	/// Returns whether a shot is in progress; subclasses stop when it is false.
	/// </summary>
	protected virtual bool OnFire()
	{
		if (debug)
			Debug.Log("Firing=" + firing);

		return firing;
	}
}
