/*
 * Acts once lifetime seconds have passed since each enable, by destroying the object, disabling
 * this component or deactivating the object, as onExpire selects. Each OnEnable starts a fresh
 * timer.
 */
using UnityEngine;
using System.Collections;

public class Lifetime : MonoBehaviour {
	public enum OnExpire {
		Destroy,
		Inactive,
		Disable,
	}
	public OnExpire onExpire;

	public float lifetime = 10;

	// Use this for initialization
	public virtual void Start () {}
	
	// Update is called once per frame
	public virtual void Update () {}

	void OnEnable() {
		StartCoroutine(DoLifetime());
	}

	IEnumerator DoLifetime() {
		yield return new WaitForSeconds(lifetime);

		switch (onExpire) {
		case OnExpire.Destroy:
			Destroy(gameObject);
			break;
		case OnExpire.Disable:
			enabled = false;
			break;
		case OnExpire.Inactive:
			gameObject.SetActive(false);
			break;
		}
	}
}
