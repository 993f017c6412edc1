/*
 * Invokes the listeners wired to onClick whenever OnClick is called.
 */
using UnityEngine;
using UnityEngine.Events;

public class Clickable : MonoBehaviour {
	public UnityEvent onClick = new UnityEvent();

	public void OnClick () {
		onClick.Invoke();
	}
}
