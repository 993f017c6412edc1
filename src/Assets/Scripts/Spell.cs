/*
 * Cast spends resourceCost from PlayerHuman.Instance, runs the OnCast hook, then places
 * spellEffect at the target. isReady applies the same cost check.
 */
using UnityEngine;

public class Spell : MonoBehaviour {
	public bool debug;

	public float resourceCost = 10.0f;

	public GameObject spellEffect;
	public GameObject spellIndicator;

	public bool isReady	{ get { return PlayerHuman.Instance && PlayerHuman.Instance.resources >= resourceCost; } }
	
	public virtual void Start() {
	}
	
	public virtual void Update() {
	}

	public virtual bool Cast(Vector3 position)
	{
		// Returns false and spends nothing when resources are short.
		if (PlayerHuman.Instance.resources < resourceCost)
			return false;

		PlayerHuman.Instance.resources -= resourceCost;

		if (debug) Debug.Log("Cast " + name + "!");

		OnCast();

		if (spellEffect) {
			Instantiate(spellEffect, position, Quaternion.identity);
		}

		return true;
	}
	 
	public virtual void OnCast() {}
}
