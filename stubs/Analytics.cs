// Stand-in for the game's analytics service: each custom event is logged with its data.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Analytics {
	static Analytics instance;
	public static Analytics Instance { get { return instance ?? (instance = new Analytics()); } }

	public void CustomEvent(string customEventName, Dictionary<string, object> eventData) {
		Debug.Log("Analytics " + customEventName + " {" + string.Join(", ", eventData.Select(p => p.Key + ": " + p.Value)) + "}");
	}
}
