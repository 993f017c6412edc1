using UnityEngine;

public class Milestone : MonoBehaviour {
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		if (PlayerHuman.Instance) {
			// The light turns cyan once the human player passes this x. Nothing sets it back.
			if (PlayerHuman.Instance.transform.position.x > transform.position.x) {
				GetComponentInChildren<Light>().color = Color.cyan;
			}
		}
	}
}
