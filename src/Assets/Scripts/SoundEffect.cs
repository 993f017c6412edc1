/*
 * Plays the named 3D sound once at this object on start, unless the name is empty.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class SoundEffect : MonoBehaviour {
	public string soundEffect = "Click";

	void Start()
	{
		if (!string.IsNullOrEmpty(soundEffect))
			MasterAudio.PlaySound3DAndForget(soundEffect, transform);
	}
	
	void Update() 
	{
	}
}
