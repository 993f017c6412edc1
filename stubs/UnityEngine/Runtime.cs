// Stand-in for Unity's runtime services (Time, Input, Screen, Application, PlayerPrefs, Resources, Debug, Camera, Animator, lights, renderers, immediate-mode GUI): they keep their state for the scripts and the host; nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine {
	public static class Time {
		public static float deltaTime, time, timeScale = 1;
	}

	public enum KeyCode { None, Escape, BackQuote, Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9, B, C, E, N, Q, R, T, V, W, X, Y, Z }

	public static class Input {
		static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		static bool mouseDown;
		public static Vector3 mousePosition;
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
		// Host: a key pressed, or the mouse clicked at a screen point, for the next frame.
		public static void PressKey(KeyCode key) { keysDown.Add(key); }
		public static void Click(Vector3 screenPosition) {
			mousePosition = screenPosition;
			mouseDown = true;
		}
		internal static void EndFrame() {
			keysDown.Clear();
			mouseDown = false;
		}
	}

	public static class Screen {
		public static int width = 1280, height = 720;
		public static bool fullScreen, autorotateToLandscapeLeft, autorotateToLandscapeRight, autorotateToPortrait, autorotateToPortraitUpsideDown;
	}

	public static class Application {
		// Host: the scenes in build order, and what builds a scene when it is loaded.
		public static string[] levels = new string[0];
		public static Action<int> buildScene;
		public static int loadedLevel = -1;
		internal static int pendingLevel = -1;
		public static void LoadLevel(int index) { pendingLevel = index; }
		public static void LoadLevel(string name) { pendingLevel = Array.IndexOf(levels, name); }
	}

	public static class PlayerPrefs {
		static string path = Environment.GetEnvironmentVariable("PLAYERPREFS") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "unity3d", "Conquest", "prefs.json");
		static Dictionary<string, string> prefs;
		// Host: the file the preferences are kept in; set it and they are read from there anew.
		public static string file { get { return path; } set { path = value; prefs = null; } }
		static Dictionary<string, string> Prefs {
			get {
				if (prefs == null)
					prefs = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
				return prefs;
			}
		}
		public static string GetString(string key, string defaultValue) { string v; return Prefs.TryGetValue(key, out v) ? v : defaultValue; }
		public static void SetString(string key, string value) { Prefs[key] = value; }
		public static void Save() {
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
			File.WriteAllText(path, JsonSerializer.Serialize(Prefs));
		}
	}

	public static class Resources {
		// Host: the assets under a Resources folder, by name.
		public static Dictionary<string, Object> assets = new Dictionary<string, Object>();
		public static Object Load(string path) { Object o; return assets.TryGetValue(path, out o) ? o : null; }
	}

	public static class Debug {
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
	}

	// An orthographic camera.
	public class Camera : Behaviour {
		public float orthographicSize = 5;
		public static Camera main { get { return Array.Find(FindObjectsOfType<Camera>(), c => c.tag == "MainCamera" && c.enabled); } }
		float aspect { get { return Screen.width / (float)Screen.height; } }
		public Vector3 WorldToScreenPoint(Vector3 p) {
			Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			return new Vector3((local.x / (orthographicSize * aspect) + 1) / 2 * Screen.width, (local.y / orthographicSize + 1) / 2 * Screen.height, local.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 v) {
			return transform.position + transform.rotation * new Vector3((v.x * 2 - 1) * orthographicSize * aspect, (v.y * 2 - 1) * orthographicSize, v.z);
		}
		public Ray ScreenPointToRay(Vector3 p) {
			return new Ray(ViewportToWorldPoint(new Vector3(p.x / Screen.width, p.y / Screen.height, 0)), transform.forward);
		}
	}

	// States are played by name; a state's events send their message a set time after the state starts.
	public class Animator : Behaviour {
		[Serializable]
		public class Event {
			public string state, function, argument;
			public float time;
		}
		public List<Event> events = new List<Event>();
		public string state;
		public Dictionary<string, bool> bools = new Dictionary<string, bool>();
		float stateTime;
		public void Play(string stateName) {
			state = stateName;
			stateTime = 0;
		}
		public void SetBool(string name, bool value) { bools[name] = value; }
		void Update() {
			float before = stateTime;
			stateTime += Time.deltaTime;
			foreach (Event e in events.ToArray())
				if (e.state == state && e.time >= before && e.time < stateTime)
					gameObject.SendMessage(e.function, e.argument);
		}
	}

	public class Light : Behaviour {
		public Color color = Color.white;
	}
	public class Renderer : Component {
		public bool enabled = true;
	}
	public class ParticleSystem : Component {
		public bool enableEmission = true;
	}

	public class GUISkin : Object { }
	public static class GUI {
		public static GUISkin skin;
		public static int depth;
		public static Color color = Color.white;
		public static Matrix4x4 matrix;
		internal static List<string> labels = new List<string>();
	}
	// Layout groups place nothing without a renderer; labels are kept for the host.
	public static class GUILayout {
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static void BeginHorizontal() { }
		public static void EndHorizontal() { }
		public static void BeginVertical() { }
		public static void EndVertical() { }
		public static void FlexibleSpace() { }
		public static void Label(string text) { GUI.labels.Add(text); }
	}
}
