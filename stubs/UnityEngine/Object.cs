// Stand-in for the Unity engine's object model (Object, GameObject, Component, Behaviour, MonoBehaviour, Transform): objects, components, hierarchy and the messages the scripts receive.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum Space { World, Self }
	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public class RequireComponent : Attribute {
		public Type type;
		public RequireComponent(Type type) { this.type = type; }
	}

	public class Object {
		internal bool destroyed;
		string objectName;
		public virtual string name { get { return objectName; } set { objectName = value; } }

		// A destroyed object counts as null, as in Unity.
		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
		public static bool operator ==(Object a, Object b) { return ReferenceEquals(a, b) || (!a && !b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		/// <summary>
		/// Equality is by reference only, so a destroyed object does not Equals null here, unlike
		/// Unity, where Equals treats a destroyed object as null.
		/// </summary>
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return base.GetHashCode(); }
		/// <summary>
		/// Only the name is returned, unlike Unity, which also appends the type in parentheses.
		/// </summary>
		public override string ToString() { return name; }

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
			Component component = original as Component;
			GameObject source = component ? component.gameObject : original as GameObject;
			GameObject copy = Engine.Clone(source, position, rotation);
			return component ? (T)(Object)copy.components[source.components.IndexOf(component)] : (T)(Object)copy;
		}
		public static void Destroy(Object obj, float t = 0) { Engine.destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }
		public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
		public static T[] FindObjectsOfType<T>() where T : Object {
			List<T> found = new List<T>();
			foreach (GameObject g in Engine.objects.ToArray())
				if (g && g.activeInHierarchy && !g.IsAsset)
					found.AddRange(g.GetComponents<T>());
			return found.ToArray();
		}
	}

	public sealed class GameObject : Object {
		internal List<Component> components = new List<Component>();
		internal bool active = true, asset;
		public int layer;
		public string tag = "Untagged";
		public Transform transform { get; private set; }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (!transform.parent || transform.parent.gameObject.activeInHierarchy); } }
		public bool IsAsset { get { return transform.root.gameObject.asset; } }

		public GameObject(string name) {
			this.name = name;
			transform = new Transform();
			transform.gameObject = this;
			components.Add(transform);
			Engine.objects.Add(this);
		}

		// Host: a prefab or other asset. It and what is parented under it live outside the scene: no messages, no physics, not found.
		public static GameObject Asset(string name) {
			GameObject g = new GameObject(name);
			g.asset = true;
			Engine.objects.Remove(g);
			return g;
		}

		public void SetActive(bool value) {
			if (active == value)
				return;
			bool parentActive = !transform.parent || transform.parent.gameObject.activeInHierarchy;
			active = value;
			if (parentActive && !IsAsset && !Engine.loading)
				Engine.Activate(this, value);
		}

		public T GetComponent<T>() {
			foreach (Component c in components)
				if (c is T && c)
					return (T)(object)c;
			return default(T);
		}
		public T[] GetComponents<T>() {
			List<T> found = new List<T>();
			foreach (Component c in components)
				if (c is T && c)
					found.Add((T)(object)c);
			return found.ToArray();
		}
		public T[] GetComponentsInChildren<T>() {
			List<T> found = new List<T>(GetComponents<T>());
			foreach (Transform child in transform.children)
				if (child.gameObject.activeSelf)
					found.AddRange(child.gameObject.GetComponentsInChildren<T>());
			return found.ToArray();
		}
		public T GetComponentInChildren<T>() {
			T[] found = GetComponentsInChildren<T>();
			return found.Length > 0 ? found[0] : default(T);
		}
		public T GetComponentInParent<T>() {
			T found = GetComponent<T>();
			return found != null || !transform.parent ? found : transform.parent.gameObject.GetComponentInParent<T>();
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type) {
			foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (!Array.Find(GetComponents<Component>(), c => require.type.IsInstanceOfType(c)))
					AddComponent(require.type);
			Component component = (Component)Activator.CreateInstance(type, true);
			component.gameObject = this;
			components.Add(component);
			Engine.FillEmpty(component);
			Engine.Register(component);
			if (!Engine.loading && !IsAsset && activeInHierarchy && component is Behaviour)
				Engine.Awaken((Behaviour)component);
			return component;
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
			Engine.Send(this, methodName, value, true, false, options);
		}
		public void BroadcastMessage(string methodName) {
			Engine.Send(this, methodName, null, false, true, SendMessageOptions.RequireReceiver);
		}

		public static GameObject[] FindGameObjectsWithTag(string tag) {
			return Engine.objects.FindAll(g => g && g.tag == tag && g.activeInHierarchy).ToArray();
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
		public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
		public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver) { gameObject.SendMessage(methodName, value, options); }
	}

	public class Behaviour : Component {
		[SerializeField] bool m_Enabled = true;
		internal bool awoken, started;
		public bool enabled {
			get { return m_Enabled; }
			set {
				if (m_Enabled == value)
					return;
				m_Enabled = value;
				if (awoken && gameObject.activeInHierarchy)
					Engine.Call(this, value ? "OnEnable" : "OnDisable");
			}
		}
		internal bool Live { get { return !destroyed && m_Enabled && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour {
		public Coroutine StartCoroutine(IEnumerator routine) { return StartCoroutine(routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine((IEnumerator)Engine.Invoke(this, methodName, null), methodName); }
		Coroutine StartCoroutine(IEnumerator routine, string methodName) {
			Coroutine c = new Coroutine { routine = routine, owner = this, methodName = methodName };
			Engine.coroutines.Add(c);
			c.Step();
			return c;
		}
		public void StopCoroutine(string methodName) { Engine.coroutines.ForEach(c => c.done |= c.owner == this && c.methodName == methodName); }
		public void StopAllCoroutines() { Engine.coroutines.ForEach(c => c.done |= c.owner == this); }
	}

	public class Transform : Component {
		[SerializeField] Vector3 m_LocalPosition;
		[SerializeField] Quaternion m_LocalRotation = Quaternion.identity;
		[SerializeField] Vector3 m_LocalScale = Vector3.one;
		Transform m_Parent;
		internal List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
		public Transform parent { get { return m_Parent; } set { SetParent(value); } }
		public Transform root { get { return m_Parent ? m_Parent.root : this; } }

		public Vector3 position {
			// The parent's scale is not applied to the local position here, unlike Unity, where a
			// scaled parent also scales its children's world positions.
			get { return m_Parent ? m_Parent.position + m_Parent.rotation * m_LocalPosition : m_LocalPosition; }
			set { m_LocalPosition = m_Parent ? Quaternion.Inverse(m_Parent.rotation) * (value - m_Parent.position) : value; }
		}
		public Quaternion rotation {
			get { return m_Parent ? m_Parent.rotation * m_LocalRotation : m_LocalRotation; }
			set { m_LocalRotation = m_Parent ? Quaternion.Inverse(m_Parent.rotation) * value : value; }
		}
		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 right { get { return rotation * Vector3.right; } }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays) {
			Vector3 pos = position;
			Quaternion rot = rotation;
			if (m_Parent)
				m_Parent.children.Remove(this);
			m_Parent = p;
			if (p)
				p.children.Add(this);
			if (worldPositionStays) {
				position = pos;
				rotation = rot;
			}
			if (p && p.gameObject.IsAsset)
				Engine.objects.Remove(gameObject);
		}

		/// <summary>
		/// Only direct children are searched, by exact name, unlike Unity, which also accepts a
		/// path such as "a/b" that descends through several levels.
		/// </summary>
		public Transform Find(string childName) { return children.Find(c => c.name == childName); }
		public void Translate(Vector3 translation, Space relativeTo = Space.Self) { position += relativeTo == Space.World ? translation : rotation * translation; }
		public void LookAt(Transform target) { forward = target.position - position; }
		/// <summary>
		/// Scale is ignored here, unlike Unity, where the transform's scale is also undone.
		/// </summary>
		public Vector3 InverseTransformPoint(Vector3 point) { return Quaternion.Inverse(rotation) * (point - position); }
	}
}
