// Stand-in for the Unity player loop: it runs the frames the host asks for, calls the scripts' messages, coroutines, copies and destroys, and loads the scenes the host builds.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public static class Engine {
		public static float frameTime = 1 / 30f;
		public static int frameCount;
		internal static bool loading;
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Behaviour> behaviours = new List<Behaviour>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static Dictionary<Tuple<Type, string, bool>, MethodInfo> methods = new Dictionary<Tuple<Type, string, bool>, MethodInfo>();

		// Host: one frame of Time.deltaTime = frameTime * Time.timeScale.
		public static void Frame() {
			frameCount++;
			// In this stub deltaTime is fixed at frameTime × timeScale, 1/30 by default, unlike
			// Unity, which measures real frame time.
			Time.deltaTime = frameTime * Time.timeScale;
			Time.time += Time.deltaTime;
			behaviours.RemoveAll(b => b.destroyed);
			foreach (Behaviour b in behaviours.ToArray()) {
				if (b.Live && !b.started) {
					b.started = true;
					IEnumerator routine = Invoke(b, "Start", null, false) as IEnumerator;
					if (routine != null)
						((MonoBehaviour)b).StartCoroutine(routine);
				}
			}
			CallStarted("Update");
			Tick(false);
			// Here physics steps once per frame, after Update and the first coroutine pass, unlike
			// Unity, which runs fixed-timestep physics before Update.
			Physics.Step();
			Tick(true);
			foreach (KeyValuePair<Object, float> due in destroyQueue.FindAll(d => d.Value <= Time.time)) {
				destroyQueue.Remove(due);
				DestroyNow(due.Key);
			}
			Input.EndFrame();
			if (Application.pendingLevel >= 0)
				LoadLevel();
		}

		// Host: the labels the scripts' OnGUI draws now.
		public static List<string> DrawGUI() {
			GUI.labels.Clear();
			CallStarted("OnGUI");
			return GUI.labels;
		}

		// A message to every enabled, started behaviour of an active object, in creation order.
		static void CallStarted(string message) {
			foreach (Behaviour b in behaviours.ToArray())
				if (b.Live && b.started)
					Call(b, message);
		}

		static void LoadLevel() {
			int index = Application.pendingLevel;
			Application.pendingLevel = -1;
			foreach (GameObject g in objects.ToArray())
				if (!g.transform.parent)
					DestroyNow(g);
			objects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			destroyQueue.Clear();
			Application.loadedLevel = index;
			loading = true;
			Application.buildScene(index);
			loading = false;
			foreach (GameObject g in objects.ToArray())
				if (g.activeInHierarchy)
					foreach (Component c in g.components.ToArray())
						if (c is Behaviour)
							Awaken((Behaviour)c);
		}

		static void Tick(bool endOfFrame) {
			foreach (Coroutine c in coroutines.ToArray()) {
				c.done |= !c.owner || !c.owner.gameObject.activeInHierarchy;
				if (c.done || c.wait is WaitForEndOfFrame != endOfFrame)
					continue;
				WaitForSeconds seconds = c.wait as WaitForSeconds;
				Coroutine inner = c.wait as Coroutine;
				if (seconds != null ? Time.time >= c.resumeTime : inner != null ? inner.done : endOfFrame || c.frame < frameCount)
					c.Step();
			}
			coroutines.RemoveAll(c => c.done);
		}

		internal static void Register(Component c) {
			if (c is Behaviour && !c.gameObject.IsAsset)
				behaviours.Add((Behaviour)c);
		}

		internal static void Awaken(Behaviour b) {
			if (!b.awoken) {
				b.awoken = true;
				Call(b, "Awake");
			}
			if (b.enabled)
				Call(b, "OnEnable");
		}

		internal static void Activate(GameObject g, bool on) {
			foreach (Component c in g.components.ToArray()) {
				Behaviour b = c as Behaviour;
				if (b && on)
					Awaken(b);
				else if (b && b.awoken && b.enabled)
					Call(b, "OnDisable");
			}
			if (!on)
				coroutines.ForEach(c => c.done |= c.owner.gameObject == g);
			foreach (Transform child in g.transform.children.ToArray())
				if (child.gameObject.activeSelf)
					Activate(child.gameObject, on);
		}

		internal static void DestroyNow(Object obj) {
			if (!obj)
				return;
			GameObject g = obj as GameObject;
			if (!g) {
				Component c = (Component)obj;
				if (c is Behaviour && ((Behaviour)c).awoken)
					Call(c, "OnDestroy");
				c.destroyed = true;
				c.gameObject.components.Remove(c);
				return;
			}
			foreach (Transform child in g.transform.children.ToArray())
				DestroyNow(child.gameObject);
			foreach (Component c in g.components.ToArray()) {
				Behaviour b = c as Behaviour;
				if (b && b.awoken) {
					if (b.enabled && g.activeInHierarchy)
						Call(b, "OnDisable");
					Call(b, "OnDestroy");
				}
				c.destroyed = true;
			}
			coroutines.ForEach(c => c.done |= c.owner.gameObject == g);
			if (g.transform.parent)
				g.transform.parent.children.Remove(g.transform);
			g.destroyed = true;
			objects.Remove(g);
		}

		// Instantiate: a deep copy of the hierarchy; public and [SerializeField] fields copied, references into the original pointing into the copy.
		internal static GameObject Clone(GameObject source, Vector3 position, Quaternion rotation) {
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			bool wasLoading = loading;
			loading = true;
			GameObject copy = CloneHierarchy(source, map);
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component)
					CopyFields(pair.Key, pair.Value, pair.Key.GetType(), typeof(Component), map);
			copy.name = source.name + "(Clone)";
			copy.transform.localPosition = position;
			copy.transform.localRotation = rotation;
			loading = wasLoading;
			if (!loading && copy.activeSelf)
				Activate(copy, true);
			return copy;
		}

		static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map) {
			GameObject g = new GameObject(source.name);
			g.tag = source.tag;
			g.layer = source.layer;
			g.active = source.active;
			map[source] = g;
			map[source.transform] = g.transform;
			foreach (Component c in source.components) {
				if (c is Transform)
					continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.gameObject = g;
				g.components.Add(n);
				Register(n);
				map[c] = n;
			}
			foreach (Transform child in source.transform.children)
				CloneHierarchy(child.gameObject, map).transform.SetParent(g.transform, false);
			return g;
		}

		static void CopyFields(object from, object to, Type type, Type stop, Dictionary<Object, Object> map) {
			for (Type t = type; t != stop && t != null; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))))
						f.SetValue(to, CloneValue(f.GetValue(from), map));
		}

		static object CloneValue(object v, Dictionary<Object, Object> map) {
			Object o = v as Object;
			Type t = v == null ? null : v.GetType();
			if (!ReferenceEquals(o, null))
				return map.ContainsKey(o) ? map[o] : o;
			if (v == null || t.IsValueType || v is string)
				return v;
			if (v is Delegate)
				return null;
			if (t.IsArray) {
				Array a = (Array)v, n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
					n.SetValue(CloneValue(a.GetValue(i), map), i);
				return n;
			}
			// Nested plain objects are copied here whether or not their class is marked
			// [Serializable], unlike Unity, which serializes only such classes.
			object copy = Activator.CreateInstance(t, true);
			if (v is IList) {
				foreach (object e in (IList)v)
					((IList)copy).Add(CloneValue(e, map));
				return copy;
			}
			CopyFields(v, copy, t, typeof(object), map);
			return copy;
		}

		// Unity's serializer gives null public strings, arrays and lists an empty value.
		internal static void FillEmpty(Component c) {
			foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
				if (f.GetValue(c) == null && (f.FieldType == typeof(string) || f.FieldType.IsArray || typeof(IList).IsAssignableFrom(f.FieldType)))
					f.SetValue(c, f.FieldType == typeof(string) ? "" : f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0) : Activator.CreateInstance(f.FieldType));
		}

		internal static void Send(GameObject g, string methodName, object value, bool hasArg, bool broadcast, SendMessageOptions options) {
			if (!Receive(g, methodName, value, hasArg, broadcast) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		static bool Receive(GameObject g, string methodName, object value, bool hasArg, bool broadcast) {
			bool received = false;
			foreach (Component c in g.components.ToArray())
				if (c is Behaviour && c)
					received |= Call(c, methodName, value, hasArg);
			if (broadcast)
				foreach (Transform child in g.transform.children.ToArray())
					if (child.gameObject.activeSelf)
						received |= Receive(child.gameObject, methodName, value, hasArg, true);
			return received;
		}

		internal static bool Call(Object target, string methodName, object value = null, bool hasArg = false) {
			MethodInfo m = Find(target.GetType(), methodName, hasArg);
			if (m == null)
				return false;
			Run(target, m, hasArg && m.GetParameters().Length == 1 ? new object[] { value } : null);
			return true;
		}

		internal static object Invoke(Object target, string methodName, Object argument, bool required = true) {
			MethodInfo m = Find(target.GetType(), methodName, !ReferenceEquals(argument, null));
			if (m == null) {
				if (required)
					Debug.LogError(target.GetType().Name + " has no method " + methodName);
				return null;
			}
			return Run(target, m, m.GetParameters().Length == 1 ? new object[] { argument } : null);
		}

		static object Run(Object target, MethodInfo m, object[] args) {
			try {
				return m.Invoke(target, args);
			} catch (TargetInvocationException e) {
				Debug.LogError(e.InnerException.ToString());
				return null;
			}
		}

		// A message is found by name, public or not; the most derived declaration wins.
		static MethodInfo Find(Type type, string methodName, bool hasArg) {
			Tuple<Type, string, bool> key = Tuple.Create(type, methodName, hasArg);
			MethodInfo found;
			if (methods.TryGetValue(key, out found))
				return found;
			for (Type t = type; found == null && t != null && t != typeof(Component); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == methodName && (m.GetParameters().Length == 0 || hasArg && m.GetParameters().Length == 1))
						found = found == null || m.GetParameters().Length == 1 ? m : found;
			return methods[key] = found;
		}
	}

	public class YieldInstruction { }
	public class WaitForEndOfFrame : YieldInstruction { }
	public class WaitForSeconds : YieldInstruction {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public class Coroutine : YieldInstruction {
		internal IEnumerator routine;
		internal MonoBehaviour owner;
		internal string methodName;
		internal object wait;
		internal float resumeTime;
		internal int frame;
		internal bool done;

		internal void Step() {
			frame = Engine.frameCount;
			bool more;
			try {
				more = routine != null && routine.MoveNext();
			} catch (Exception e) {
				Debug.LogError(e.ToString());
				more = false;
			}
			done |= !more;
			wait = more ? routine.Current : null;
			if (wait is WaitForSeconds)
				resumeTime = Time.time + ((WaitForSeconds)wait).seconds;
		}
	}
}
