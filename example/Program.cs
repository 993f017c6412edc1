// The host: does Unity's part for the game. It starts at the Splash scene and reads typed commands, one a line (see README).
using System;

public static class Program {
	public static void Main() {
		Host.Start();
		string line;
		while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
			Console.Write(Host.Command(line));
	}
}
