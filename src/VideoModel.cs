namespace ixrivik {
	public enum VRModes { Cardboard, GearVR, DayDream, None }

	// The film the player shows, as the menu or an outside application hands it over.
	public class VideoModel {
		public VRModes vrmode;
		public string videoId;
		public string videoFilename;
		public string steroscopic;
		public string currentLanguage;
		public bool multilanguage;
		public bool isStream;
		public bool ambisonic;
	}
}
