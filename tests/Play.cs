using System;
using System.IO;

// A player at the host: the program started at the Splash scene, commands typed in.
public class Play : Saved {
	public Play() {
		Host.Start();
	}

	protected static PlayerHuman Player { get { return PlayerHuman.Instance; } }

	// From the splash to the Game scene, by the main menu's Play button.
	protected static string Conquest() {
		// 5.1 seconds takes us past the splash; the frame after Play lets the Game scene load.
		return Run("wait 5.1", "click Play", "wait 0.1");
	}

	// Runs the commands and returns all they printed.
	protected static string Run(params string[] commands) {
		StringWriter output = new StringWriter();
		TextWriter console = Console.Out;
		// Debug.Log output is captured into the result; the console is put back even if a command
		// throws.
		Console.SetOut(output);
		try {
			foreach (string command in commands)
				output.Write(Host.Command(command));
		} finally {
			Console.SetOut(console);
		}
		return output.ToString();
	}
}
