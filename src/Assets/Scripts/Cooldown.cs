using UnityEngine;

public class Cooldown : MonoBehaviour {
	public float cooldown = 1.0f;

	private float remaining = 0;

	public bool IsReady {
		get {
			return remaining <= 0;
		}
	}

	// Use this for initialization
	public virtual void Start () {
	}
	
	// Update is called once per frame
	public virtual void Update () {
		if (remaining > 0)
			remaining -= Time.deltaTime;
	}

	public void DoCooldown () {
		remaining = cooldown;
	}
}
