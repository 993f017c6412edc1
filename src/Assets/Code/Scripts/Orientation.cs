using UnityEngine;

public class Orientation : MonoBehaviour {
	// Use this for initialization
	void Start () {
		bool autorotate = true;
		Screen.autorotateToLandscapeRight = autorotate;
		Screen.autorotateToLandscapeLeft = autorotate;
		autorotate = false;
		Screen.autorotateToPortraitUpsideDown = autorotate;
		Screen.autorotateToPortrait = autorotate;
	}
	
	// Update is called once per frame
	void Update () { }
}
