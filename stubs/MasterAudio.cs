// Stand-in for Master Audio (DarkTonic.MasterAudio), the game's sound manager, in place of the audio device: it keeps the mute state and records each sound it plays, for the host to print.
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio {
	// A sound group of the scene's MasterAudio object, named as the sound it plays.
	public class MasterAudioGroup : MonoBehaviour {
		public bool isMuted;
	}

	public static class MasterAudio {
		public static bool playlistMuted;
		// Host: the sounds played since it last cleared the list.
		public static List<string> played = new List<string>();

		static MasterAudioGroup Group(string name) {
			return System.Array.Find(Object.FindObjectsOfType<MasterAudioGroup>(), g => g.name == name);
		}

		public static bool PlaySoundAndForget(string sType) {
			MasterAudioGroup group = string.IsNullOrEmpty(sType) ? null : Group(sType);
			if (!group || group.isMuted)
				return false;
			played.Add(sType);
			return true;
		}
		public static bool PlaySound3DAndForget(string sType, Transform sourceTrans, bool attachToSource = false, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f) {
			return PlaySoundAndForget(sType);
		}
		public static void MutePlaylist() { playlistMuted = true; }
		public static void UnmutePlaylist() { playlistMuted = false; }
		public static void MuteGroup(string sType) { SetMute(sType, true); }
		public static void UnmuteGroup(string sType) { SetMute(sType, false); }
		static void SetMute(string sType, bool muted) {
			MasterAudioGroup group = Group(sType);
			if (group)
				group.isMuted = muted;
		}
	}
}
