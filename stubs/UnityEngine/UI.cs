// Stand-in for Unity's UI (UnityEngine.UI widgets, UnityEngine.Events.UnityEvent, UnityEngine.EventSystems.EventSystem): widgets keep their state and call what the scene wires to them; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events {
	[Serializable]
	public class PersistentCall {
		public Object target, argument;
		public string methodName;
	}

	// Calls wired in the scene: a method of a target, with an object argument or none.
	[Serializable]
	public class UnityEvent {
		[SerializeField] List<PersistentCall> calls = new List<PersistentCall>();
		// Host: wires a call as the inspector does.
		public void AddPersistentListener(Object target, string methodName, Object argument = null) {
			calls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });
		}
		public void Invoke() {
			foreach (PersistentCall call in calls.ToArray())
				if (call.target)
					Engine.Invoke(call.target, call.methodName, call.argument);
		}
	}
}

namespace UnityEngine.EventSystems {
	public class EventSystem : Behaviour {
		public static EventSystem current;
		void OnEnable() { current = this; }
		// The host clicks widgets directly; its clicks in the world are never over one.
		public bool IsPointerOverGameObject() { return false; }
	}
}

namespace UnityEngine.UI {
	using UnityEngine.Events;

	public class Text : Behaviour {
		public string text = "";
		public Color color = Color.white;
	}
	public class Button : Behaviour {
		public bool interactable = true;
		public UnityEvent onClick = new UnityEvent();
	}
	public class Toggle : Behaviour {
		[SerializeField] bool m_IsOn;
		public UnityEvent onValueChanged = new UnityEvent();
		public bool isOn {
			get { return m_IsOn; }
			set {
				if (m_IsOn == value)
					return;
				m_IsOn = value;
				onValueChanged.Invoke();
			}
		}
	}
	public class Slider : Behaviour {
		public float value;
	}
	public class InputField : Behaviour {
		public string text = "";
		public UnityEvent onEndEdit = new UnityEvent();
	}
	public class Outline : Behaviour {
		public Color effectColor = Color.black;
	}
	public class CanvasGroup : Component {
		public float alpha = 1;
	}
}
