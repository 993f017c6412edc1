/*
 * Drives one combat unit with coroutines. Think loops forever, running March while no target is
 * held and Combat while one is. LookForEnemies rescans every half second and points combatTarget
 * at the nearest living collider on the enemies layers. Translation goes through Move, which
 * steers sideways around obstacles before handing the velocity to the CharacterController.
 * Knockback and stun from OnDamage suspend the AI coroutines and restart them only once the stun
 * timer and the knockback count are both back to zero, and each Unit sits in the static units list
 * from Awake until OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using DarkTonic.MasterAudio;

[RequireComponent(typeof(CharacterController))]
public class Unit : MonoBehaviour
{
	public bool debug;

	public float walkSpeed=1;
	public float runSpeed=2;
	public float turnSpeed=90;

	/// <summary>
	/// Both distances are measured along the owning Player's forward axis. The unit runs while its
	/// local z relative to the Player is below chargeDistance, walks while it is below
	/// advanceDistance, and otherwise stays put.
	/// </summary>
	public float advanceDistance;
	public float chargeDistance;

	/// <summary>
	/// These layers are scanned for targets. Zero here keeps LookForEnemies from starting in
	/// StartCoroutines, and OnDamage adds each attacker's layer to this mask.
	/// </summary>
	public LayerMask enemies = 0;
	public float targetRange=5;

	public GameObject CombatTarget { get { return combatTarget; } }

	/// <summary>
	/// This is the upper bound in seconds of a random pause before each shot; zero or less fires
	/// without waiting.
	/// </summary>
	public float reactionTime = 1;
	public float resourceCost = 5;
	public int unitCost = 1;

	public string onDieAudio;

	private CharacterController control;
	private Player player;
	private Animator animator;
	private List<GameObject> combatTargets = new List<GameObject>();
	private GameObject combatTarget;
	/// <summary>
	/// March heads in this direction: the Player's forward when a Player is set, otherwise the
	/// unit's own forward at Start.
	/// </summary>
	private Vector3 startForward = Vector3.forward;
	/// <summary>
	/// Seconds of stun left. OnDamage raises it to the larger of the current and incoming values,
	/// and DoStun counts it down.
	/// </summary>
	private float stuntime;
	/// <summary>
	/// Counts the DoKnockback coroutines in progress; the AI restarts only when this is zero and no
	/// stun remains.
	/// </summary>
	private int knockbacks;

	private List<Weapon> weapons = new List<Weapon>();

	/// <summary>
	/// Degrees between the current facing and the goal direction. UnitAnimation reads it to play
	/// the walk state while turning on the spot.
	/// </summary>
	[HideInInspector]
	public float turnAngle;

	public GameObject stunIndicator;
	public GameObject dpsIndicator;

	public static List<Unit> units = new List<Unit>();

	void Awake()
	{
		units.Add(this);
	}

	// Use this for initialization
	void Start()
	{
		// The static mask is built once for all units, when the first Unit starts; Move's obstacle
		// cast ignores the layers it holds.
		if (obstacleIgnoreMask == 0)
		{
			obstacleIgnoreMask |= 1 << LayerMask.NameToLayer("Dead");
			obstacleIgnoreMask |= 1 << LayerMask.NameToLayer("Coin");
		}

		control = GetComponent<CharacterController>();
		if (!control)
		{
			Debug.LogError(name + " has no CharacterController!");
			enabled = false;
			return;
		}

		animator = GetComponentInChildren<Animator>();

		weapons.AddRange(GetComponentsInChildren<Weapon>());

		if (stunIndicator)
			stunIndicator.SetActive(false);
		if (dpsIndicator)
			dpsIndicator.SetActive(false);

		// This is set here as well as in the Player setter, so a Player assigned before Start
		// still decides the marching direction.
		startForward = player ? player.transform.forward : transform.forward;

		StartCoroutines();
	}

	/// <summary>
	/// Coroutines are started by name so that StopCoroutines can stop them by the same names.
	/// </summary>
	void StartCoroutines()
	{
		if (enemies != 0)
			StartCoroutine("LookForEnemies");
		StartCoroutine("Think");
	}

	/// <summary>
	/// turnAngle is zeroed so that UnitAnimation does not keep showing a turn while the unit is
	/// halted.
	/// </summary>
	void StopCoroutines()
	{
		StopCoroutine("LookForEnemies");
		StopCoroutine("Think");
		StopCoroutine("Combat");
		StopCoroutine("March");
		turnAngle = 0;
	}

	public Player Player { get { return player; } set { player = value; if (player) startForward = player.transform.forward; } }

	// Update is called once per frame
	void Update()
	{
		// Destroyed targets compare equal to null in Unity, so they are pruned every frame before
		// Combat takes the next entry.
		combatTargets.RemoveAll(o => o == null);

		if(stunIndicator)
			stunIndicator.SetActive(stuntime > 0);

		if (debug && combatTarget)
			Debug.DrawLine(transform.position, combatTarget.transform.position, Color.red);
	}

	/// <summary>
	/// Each pass waits for the chosen coroutine to end, which happens when the target state flips,
	/// then yields a frame before choosing again.
	/// </summary>
	IEnumerator Think()
	{
		while (true)
		{
			if (combatTarget != null)
				yield return StartCoroutine("Combat");
			else
				yield return StartCoroutine("March");
			yield return null;
		}
	}

	IEnumerator March()
	{
		float moveSpeed = 0;

		while (combatTarget == null)
		{
			// moveSpeed is recomputed only when the unit faces within 45 degrees of startForward
			// and the Player permits movement; otherwise the previous frame's speed carries over.
			turnAngle = Vector3.Angle(transform.forward, startForward);
			if (turnAngle > 0)
				transform.forward = Vector3.RotateTowards(transform.forward, startForward, turnSpeed * Time.deltaTime * Mathf.Deg2Rad, 1);

			if (turnAngle <= 45)
			{
				if (!player || player.UnitMayMove(this))
				{
					moveSpeed = 0;

					// With chargeDistance 5 and advanceDistance 10, a local z of 3 runs, 7 walks
					// and 12 leaves the speed at 0. Without a Player the unit always walks.
					if (player && player.transform.InverseTransformPoint(transform.position).z < chargeDistance)
					{
						moveSpeed = runSpeed;
					}
					else if (!player || player.transform.InverseTransformPoint(transform.position).z < advanceDistance)
					{
						moveSpeed = walkSpeed;
					}
				}
			}

			Move(transform.forward * moveSpeed);

			yield return null;
		}
	}

	IEnumerator Combat()
	{
		while (combatTarget)
		{
			// The height difference is dropped so that turning and distance work on the ground
			// plane.
			Vector3 combatDelta = combatTarget.transform.position - transform.position;
			combatDelta.y = 0;
			Vector3 combatDir = combatDelta.normalized;
			float combatDistance = combatDelta.magnitude;
			turnAngle = Vector3.Angle(transform.forward, combatDir);
			if (turnAngle != 0)
				transform.forward = Vector3.RotateTowards(transform.forward, combatDir, turnSpeed * Time.deltaTime * Mathf.Deg2Rad, 1);

			// The angle is recomputed after the turn step so that the firing checks use this
			// frame's facing.
			float combatAngle = Vector3.Angle(transform.forward, combatDir);

			// Beyond WeaponRange (the first weapon's rangeMax), and when allowed to move, the unit
			// closes in at run speed only while facing within 45 degrees. When in range or held
			// back by the Player, it halts and tries a weapon.
			if (combatDistance > WeaponRange && (!player || player.UnitMayMove(this)))
			{
				if (combatAngle < 45)
					Move(transform.forward * runSpeed);
			}
			else
			{
				Move(Vector3.zero);

				Weapon weapon = null;

				// A weapon counts as ready when it is not mid-fire; when several are ready, one is
				// picked at random.
				List<Weapon> readyWeapons = weapons.FindAll(w => w.enabled && w.isReady);

				if (readyWeapons.Count == 1)
				{
					weapon = readyWeapons[0];
				}
				else if (readyWeapons.Count > 1)
				{
					weapon = readyWeapons[UnityEngine.Random.Range(0, readyWeapons.Count)];
				}

				if (weapon)
				{
					// Both range ends are exclusive here. A picked weapon that is out of arc or
					// range is interrupted.
					if (combatAngle < weapon.attackArc && combatDistance < weapon.rangeMax && combatDistance > weapon.rangeMin)
					{
						// Float Random.Range gives a pause between 0 and reactionTime seconds.
						if (reactionTime > 0)
							yield return new WaitForSeconds(UnityEngine.Random.Range(0, reactionTime));

						// The target may have died during the pause, so it is rechecked before
						// firing.
						if (Health.IsAlive(combatTarget))
						{
							weapon.Fire();

							// This wait matches the wait in Weapon.DoFire, so the weapon is ready
							// again on the next pass.
							yield return new WaitForSeconds(weapon.rateOfFire);
						}
					}
					else
					{
						weapon.Interrupt();
					}
				}
			}

			yield return null;

			// A dead target is replaced by the next cached candidate, which LookForEnemies keeps
			// nearest first. An empty list leaves combatTarget null, which ends this loop.
			if (!Health.IsAlive(combatTarget))
			{
				combatTargets.Remove(combatTarget);
				combatTarget = null;

				if (combatTargets.Count > 0)
					combatTarget = combatTargets[0];
			}
		}

		turnAngle = 0;

		// Every weapon is interrupted on leaving combat, so none stays flagged as firing.
		foreach (Weapon weapon in weapons)
		{
			weapon.Interrupt();
		}
	}

	/// <summary>
	/// This replaces every coroutine, including knockback and stun, with a target scan and an
	/// endless flee. knockbacks is reset because the stopped DoKnockback coroutines can no longer
	/// decrement it.
	/// </summary>
	public void Flee()
	{
		StopAllCoroutines();
		knockbacks = 0;
		StartCoroutine(LookForEnemies());
		StartCoroutine(DoFlee());
	}

	IEnumerator DoFlee()
	{
		// With no target the flee direction is random.
		Vector3 fleeDelta = UnityEngine.Random.insideUnitSphere;
		if (combatTarget)
			fleeDelta = transform.position - combatTarget.transform.position;
		fleeDelta.y = 0;
		Vector3 fleeDir = fleeDelta.normalized;

		while (true)
		{
			transform.forward = Vector3.RotateTowards(transform.forward, fleeDir, turnSpeed * Time.deltaTime * Mathf.Deg2Rad, 1);

			turnAngle = Vector3.Angle(transform.forward, fleeDir);

			// The unit moves only within 45 degrees of fleeDir, so it swings round before running.
			if (turnAngle < 45)
			{
				Move(fleeDir * runSpeed);
			}
			else
			{
				Move(Vector3.zero);
			}

			yield return null;
		}
	}

	private static LayerMask obstacleIgnoreMask = 0;

	private void Move(Vector3 move)
	{
		Vector3 finalMove = move;

		Ray ray = new Ray(transform.position, finalMove.normalized);

		RaycastHit hit;
		// A sphere of radius 0.5 is swept for the length of the velocity, which is one second of
		// travel, against every layer except enemies and the ignored layers.
		if (Physics.SphereCast(transform.position, 0.5f, finalMove.normalized, out hit, finalMove.magnitude, ~(enemies|obstacleIgnoreMask)))
		{
			float speed = finalMove.magnitude;
			Vector3 avoid = finalMove.normalized;
			// An obstacle right of the facing steers left, and the reverse. For forward (0,0,1)
			// and right (1,0,0), avoid becomes (-0.71,0,0.71), a 45 degree swerve at the original
			// speed.
			if (transform.InverseTransformPoint(hit.transform.position).x > 0)
			{
				avoid -= transform.right;
			}
			else
			{
				avoid += transform.right;
			}
			avoid.Normalize();
			finalMove = avoid * speed;

			if (debug)
			{
				Debug.DrawLine(ray.origin, hit.point, Color.yellow);
				Debug.DrawRay(ray.origin, finalMove, Color.green);
			}
		}
		else if (debug)
		{
			Debug.DrawRay(ray.origin, ray.direction * finalMove.magnitude, Color.green);
		}

		// SimpleMove applies gravity and ignores the y component of the velocity.
		control.SimpleMove(finalMove);
	}

	IEnumerator LookForEnemies()
	{
		while (true)
		{
			// The list is rebuilt from scratch each scan; only living objects are kept, sorted
			// nearest first.
			combatTargets.Clear();
			Collider[] colliders = Physics.OverlapSphere(transform.position, targetRange, enemies);
			if (colliders.Length > 0)
			{
				foreach (Collider c in colliders)
				{
					if (Health.IsAlive(c.gameObject))
						combatTargets.Add(c.gameObject);
				}

				if (combatTargets.Count > 0)
				{
					if (combatTargets.Count > 1)
						combatTargets.Sort(SortCombatTargets);

					if (combatTarget != combatTargets[0])
					{
						// The unit switches only when it has no target, its target has died, or
						// the candidate is strictly closer, so a tie keeps the current target.
						if (!combatTarget || !Health.IsAlive(combatTarget) || Vector3.Distance(transform.position, combatTarget.transform.position) > Vector3.Distance(transform.position, combatTargets[0].transform.position))
							combatTarget = combatTargets[0];
					}
				}
			}

			yield return new WaitForSeconds(0.5f);
		}
	}

	/// <summary>
	/// Sort comparison by straight-line distance from this unit; ascending order puts the closest
	/// at index 0.
	/// </summary>
	int SortCombatTargets(GameObject a, GameObject b)
	{
		if (a == null || b == null)
			return 0;

		float aDist = Vector3.Distance(transform.position, a.transform.position);
		float bDist = Vector3.Distance(transform.position, b.transform.position);

		if (aDist < bDist)
			return -1;
		if (aDist > bDist)
			return 1;

		return 0;
	}

	/// <summary>
	/// Both read only the first weapon found in the children, and are 0 when there are no weapons.
	/// </summary>
	public float WeaponRange { get { return weapons.Count == 0 ? 0 : weapons[0].rangeMax; } }
	public float WeaponArc { get { return weapons.Count == 0 ? 0 : weapons[0].attackArc; } }

	/// <summary>
	/// Being hit gives a target-less unit its attacker as its target and adds the attacker's layer
	/// to enemies, so the unit answers layers it was not set to hunt.
	/// </summary>
	public void OnDamage(Health.DamageInfo damageInfo)
	{
		if (damageInfo.attacker)
		{
			if (!combatTarget)
				combatTarget = damageInfo.attacker.gameObject;

			if ((enemies & (1 << damageInfo.attacker.gameObject.layer)) == 0)
				enemies |= 1<<damageInfo.attacker.gameObject.layer;

			if (damageInfo.knockback > 0)
				StartCoroutine(DoKnockback(damageInfo));

			if (damageInfo.stuntime > 0)
			{
				foreach (Weapon w in weapons)
				{
					w.Interrupt();
				}

				if (animator)
					animator.Play("Hit");

				// Stun takes the longer of the remaining and incoming times instead of adding
				// them: 0.5 left plus a hit of 2 gives 2. DoStun starts only when no stun was
				// running, since a running one reads the updated value.
				float oldStun = stuntime;
				stuntime = Mathf.Max(stuntime, damageInfo.stuntime);
				if (oldStun <= 0)
				{
					StartCoroutine(DoStun());
				}
			}

		}
	}

	public void OnDie(Health.DamageInfo damageInfo)
	{
		if (debug)
			Debug.Log(name);

		// Halts the AI and Update, then moves the body to the Dead layer, which Move's obstacle
		// cast ignores.
		StopAllCoroutines();

		combatTarget = null;

		enabled = false;
		gameObject.layer = LayerMask.NameToLayer("Dead");

		UnitAnimation ua = GetComponentInChildren<UnitAnimation>();
		if (ua)
			ua.enabled = false;

		MasterAudio.PlaySound3DAndForget(onDieAudio, transform, false, 1f, null, 0.37f);

		if (stunIndicator)
			stunIndicator.SetActive(false);

		if (animator)
			animator.Play("Die");
	}

	/// <summary>
	/// Pushes the unit along the hit direction for about one second at a speed that fades linearly.
	/// Knockback 4 gives roughly 4 units per second at first and 2 after half a second.
	/// </summary>
	IEnumerator DoKnockback(Health.DamageInfo damageInfo)
	{
		if (damageInfo.knockback == 0)
			yield break;

		StopCoroutines();
		knockbacks++;

		float knockbackTime = 1;

		if (animator)
			animator.Play("Hit");

		while (knockbackTime > 0.01f)
		{
			knockbackTime -= Time.deltaTime;
			Move(damageInfo.direction * (damageInfo.knockback * knockbackTime));

			yield return null;
		}

		// Whichever of knockback or stun finishes last restarts the AI, since each one checks the
		// other.
		knockbacks--;
		if (stuntime <= 0 && knockbacks == 0)
			StartCoroutines();
	}

	IEnumerator DoStun()
	{
		if (stuntime <= 0)
			yield break;

		StopCoroutines();

		while (stuntime > 0)
		{
			stuntime -= Time.deltaTime;

			yield return null;
		}

		if (knockbacks == 0)
			StartCoroutines();
	}

	void OnDestroy()
	{
		units.Remove(this);
	}
}
