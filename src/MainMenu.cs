using UnityEngine;

namespace ixrivik {
	// The menu scene's script: what it hands to the player scene.
	public class MainMenu : MonoBehaviour {

		public static VideoModel currentVideoModel;
		public static string lang = "english";
		// The stream server; here the stand-in of the README, on this machine.
		public static string streamBaseURL = "http://localhost:8000/";

		public static string _currentVideoId {
			get {
				return currentVideoModel.videoId;
			}
		}
	}
}
