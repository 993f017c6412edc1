/*
 * Mirrors a Unit's motion into Animator bool parameters each frame. Horizontal CharacterController
 * speed above 1.1 times walkSpeed sets run; slower motion, or turning more than 5 degrees, sets
 * walk; otherwise both are cleared.
 */
using UnityEngine;

public class UnitAnimation : MonoBehaviour
{
	private CharacterController control;
	private Animator animator;
	public Unit unit;

	public string walkState = "Walk";
	public string runState = "Run";

	// Use this for initialization
	void Start()
	{
		if (unit != null)
		{
			control = unit.GetComponentInChildren<CharacterController>();
			animator = unit.GetComponentInChildren<Animator>();
		}

		if (!unit || !control || !animator)
		{
			if (!unit)
				Debug.LogError(name + " has no Unit!");
			if (!control)
				Debug.LogError(name + " has no CharacterController!");
			if (!animator)
				Debug.LogError(name + " has no Animator!");
			enabled = false;
			return;
		}
	}

	// Update is called once per frame
	void Update()
	{
		Vector3 move = control.velocity;
		move.y = 0;
		float speed = move.magnitude;

		// With walkSpeed 1, a speed of 1.2 runs, 0.5 walks, and 0.05 with a turnAngle of 10 still
		// walks.
		if (speed > unit.walkSpeed * 1.1f)
		{
			animator.SetBool(walkState, false);
			animator.SetBool(runState, true);
		}
		else if (speed > 0.1f || Mathf.Abs(unit.turnAngle) > 5)
		{
			animator.SetBool(walkState, true);
			animator.SetBool(runState, false);
		}
		else
		{
			animator.SetBool(walkState, false);
			animator.SetBool(runState, false);
		}
	}

	public void OnDie(Health.DamageInfo damageInfo)
	{
		animator.Play("Die");
		enabled = false;
	}

	/// <summary>
	/// Calls each method named eventName on the unit's object and its children.
	/// </summary>
	public void NewEvent(string eventName)
	{
		if (unit)
		{
			unit.gameObject.BroadcastMessage(eventName);
		}
	}
}
