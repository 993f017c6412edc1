using UnityEngine;

public class Orientation : MonoBehaviour {
	// Use this for initialization
	void Start () {
		// Auto-rotation is allowed only between the two landscape orientations.
		Screen.autorotateToLandscapeRight = true;
		Screen.autorotateToLandscapeLeft = true;
		Screen.autorotateToPortraitUpsideDown = false;
		Screen.autorotateToPortrait = false;
	}
	
	// Update is called once per frame
	void Update () { }
}
