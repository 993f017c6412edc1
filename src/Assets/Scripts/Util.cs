/*
 * Shared helpers for Roman numerals and GUI scaling.
 */
using UnityEngine;

public static class Util {
	public static Vector2 guiResolution = new Vector2(1280, 720);

	static readonly int[] romanValues = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
	static readonly string[] romanNumerals = { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };

	/// <summary>
	/// Works greedily from the largest value, subtractive pairs included: 1994 gives M, CM, XC, IV,
	/// so MCMXCIV. Zero or a negative number gives an empty string.
	/// </summary>
	public static string ToRoman(int number) {
		string roman = string.Empty;
		for (int i = 0; i < romanValues.Length; i++) {
			while (number >= romanValues[i]) {
				roman += romanNumerals[i];
				number -= romanValues[i];
			}
		}
		return roman;
	}

	// Scale the immediate-mode GUI, laid out for guiResolution, to the screen.
	public static void ScaleGUI() {
		// At 1920 by 1080, this scales both axes by 1.5.
		GUI.matrix = Matrix4x4.Scale(new Vector3(Screen.width / guiResolution.x, Screen.height / guiResolution.y, 1));
	}
}
