/*
 * Shows the alert only while some unit in Unit.units targets this object.
 */
using UnityEngine;

public class TargetAlert : MonoBehaviour {
	public GameObject alert;

	void Start()
	{	
		if (!alert) { 
			Debug.LogError(name + " has no Alert!");
			enabled = false;
			return;
		}

		alert.SetActive(false);
	}

	void Update()
	{
		alert.SetActive(Unit.units.Find(u => { return u.CombatTarget == gameObject; }) != null);
	}
}
