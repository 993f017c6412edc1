/*
 * Five seconds after start, loads the next scene by build index.
 */
using UnityEngine;
using System.Collections;

public class LoadGameLevel : MonoBehaviour {
	IEnumerator Start () {
		yield return new WaitForSeconds(5.0f);
		Application.LoadLevel(Application.loadedLevel+1);
	}
	void Update () {
	}
}
