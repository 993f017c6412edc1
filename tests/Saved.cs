using System.IO;
using System.Reflection;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from no saved data, in its own PlayerPrefs file.
public class Saved : System.IDisposable {
	public Saved() {
		// The file name is unique, and deleting the file means the test starts with no saved data.
		PlayerPrefs.file = Path.GetTempFileName();
		File.Delete(PlayerPrefs.file);
		Restart();
	}

	public void Dispose() {
		File.Delete(PlayerPrefs.file);
	}

	// What a restart of the program does to the saved data: the cached PlayerData is dropped and read again.
	public static void Restart() {
		// The private static field must be called "instance", or this reflection call fails.
		typeof(PlayerData).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		PlayerPrefs.file = PlayerPrefs.file;
	}
}
