// The host's loop: runs the frames, presses keys, clicks widgets and the world, and prints the screen.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Drives the game in place of Unity: it sets up the stub engine's state, turns each typed command
/// into input or widget calls, and runs frames through Engine.Frame.
/// </summary>
public static class Host {
	/// <summary>
	/// The host's state is reset here so that a start gives the same run each time: the seed is
	/// fixed at 1, and time and the time scale go back to zero and one. LoadLevel only records the
	/// Splash scene as pending, and the Frame call after it runs the first frame.
	/// </summary>
	public static void Start() {
		// Layers go by their position in this array, so the blank entries keep the later names at
		// their indices: Ground is 8, Dead 9, Coin 10, Player 11 and Enemy 12.
		LayerMask.layers = new[] { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Ground", "Dead", "Coin", "Player", "Enemy" };
		Screen.width = 1280;
		Screen.height = 720;
		Application.levels = new[] { "Splash", "MainMenu", "Game", "Upgrades" };
		Application.buildScene = Scenes.Build;
		Time.timeScale = 1;
		Time.time = 0;
		UnityEngine.Random.InitState(1);
		Application.LoadLevel(0);
		Engine.Frame();
	}

	public static string Command(string line) {
		// The line is split into at most three words, so the third keeps its spaces, as the text
		// of "type NAME TEXT" needs. A blank line gives an empty answer.
		string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return "";
		try {
			switch (words[0]) {
			case "wait":
				// The frame count is the seconds divided by the frame time, rounded. At a frame
				// time of 0.02 s, "wait 0.1" runs 5 frames, and a wait shorter than half a frame
				// runs none.
				for (int frames = (int)Math.Round(float.Parse(words[1]) / Engine.frameTime); frames > 0; frames--)
					Engine.Frame();
				return "";
			case "key":
				// A key name that is not in KeyCode makes Enum.Parse throw ArgumentException,
				// which the filter below turns into "can't read".
				Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
				break;
			case "click":
				string click = Click(words[1], words.Length > 2 ? int.Parse(words[2]) : 1);
				if (click != null)
					return click + "\n";
				break;
			case "type":
				InputField field = Array.Find(Object.FindObjectsOfType<InputField>(), f => f.name == words[1]);
				if (!field)
					return "no input field " + words[1] + "\n";
				field.text = words.Length > 2 ? words[2] : "";
				field.onEndEdit.Invoke();
				break;
			case "tap":
				if (!Camera.main)
					return "no camera in this scene\n";
				// X and Z are a point on the ground plane (y = 0). It is turned into a screen
				// point, and the click is held for the next frame.
				Input.Click(Camera.main.WorldToScreenPoint(new Vector3(float.Parse(words[1]), 0, float.Parse(words[2]))));
				break;
			case "show":
				return Show();
			default:
				return "commands: wait S, key K, click NAME [N], type NAME TEXT, tap X Z, show, quit\n";
			}
		} catch (Exception e) when (e is FormatException || e is OverflowException || e is IndexOutOfRangeException || e.GetType() == typeof(ArgumentException)) {
			return "can't read: " + line + "\n";
		}
		// Key, click, type and tap all end with one frame, so the scripts see the input before the
		// command returns.
		Engine.Frame();
		return "";
	}

	// A click on the Nth active button or toggle of that name; null once done.
	static string Click(string name, int n) {
		// Instantiated prefabs carry the suffix "(Clone)", so both names match. N counts from 1,
		// in the order FindObjectsOfType gives.
		List<Behaviour> widgets = Object.FindObjectsOfType<Behaviour>().Where(b => (b is Button || b is Toggle) && (b.name == name || b.name == name + "(Clone)")).ToList();
		if (widgets.Count < n)
			return "no button " + name;
		Button button = widgets[n - 1] as Button;
		Toggle toggle = widgets[n - 1] as Toggle;
		// A toggle is flipped whether or not it is interactable. Its setter fires onValueChanged
		// because the value always changes here.
		if (toggle)
			toggle.isOn = !toggle.isOn;
		else if (!button.interactable)
			return name + " is not interactable";
		else
			button.onClick.Invoke();
		return null;
	}

	public static string Show() {
		StringBuilder screen = new StringBuilder("== " + Application.levels[Application.loadedLevel] + "  t=" + Time.time.ToString("0.0") + "s" + (Time.timeScale == 0 ? " (paused)" : "") + "\n");
		foreach (Behaviour widget in Object.FindObjectsOfType<Behaviour>()) {
			// A Text inside a button is skipped here and is printed on its button's line instead.
			if (widget is Text && !widget.GetComponentInParent<Button>())
				screen.AppendLine(widget.name + ": " + Describe((Text)widget));
			else if (widget is InputField)
				screen.AppendLine(widget.name + ": [" + ((InputField)widget).text + "]");
			else if (widget is Toggle)
				screen.AppendLine("toggle " + widget.name + ": " + (((Toggle)widget).isOn ? "on" : "off"));
			else if (widget is Button)
				screen.AppendLine("button " + widget.name + (((Button)widget).interactable ? "" : " (not interactable)") + string.Concat(widget.GetComponentsInChildren<Text>().Select(t => " | " + Describe(t))));
		}
		if (Scenes.panels.Count > 0)
			screen.AppendLine("panels: " + string.Join(", ", Scenes.panels.Where(p => p).Select(p => p.name + (p.activeInHierarchy ? " shown" : " hidden"))));
		foreach (Unit unit in Unit.units) {
			Health health = unit.GetComponent<Health>();
			if (unit.gameObject.activeInHierarchy && health)
				screen.AppendLine(unit.tag + " " + unit.name + " at " + unit.transform.position + " health " + health.CurrentHealth.ToString("0") + "/" + health.healthMax.ToString("0") + (unit.CombatTarget ? " -> " + unit.CombatTarget.name : ""));
		}
		foreach (string label in Engine.DrawGUI())
			screen.AppendLine("gui: " + label);
		screen.AppendLine("music " + (MasterAudio.playlistMuted ? "off" : "on") + ", fullscreen " + (Screen.fullScreen ? "on" : "off") + (MasterAudio.played.Count > 0 ? ", sounds: " + string.Join(", ", MasterAudio.played) : ""));
		// Clearing the list makes each show name only the sounds played since the previous show.
		MasterAudio.played.Clear();
		return screen.ToString();
	}

	/// <summary>
	/// The colour is added only when it is not white, and the outline colour only when it is not
	/// black.
	/// </summary>
	static string Describe(Text text) {
		Outline outline = text.GetComponent<Outline>();
		return text.text + (text.color != Color.white ? " [" + text.color + "]" : "") + (outline && outline.effectColor != Color.black ? " [outline " + outline.effectColor + "]" : "");
	}
}
