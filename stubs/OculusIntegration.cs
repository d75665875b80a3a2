// Stand-in for the Oculus Integration, written for this project from what it calls; not that
// library's code. No headset here: the active controller is what the host sets, no button is down.
using UnityEngine;

public static class OVRManager {
	public enum TiledMultiResLevel { LMSHigh }

	public class Display {
		public float displayFrequency;
	}

	public static TiledMultiResLevel tiledMultiResLevel;
	public static Display display = new Display ();

	public static void PlatformUIConfirmQuit () {
		Debug.Log ("Confirm quit");
	}
}

public static class OVRInput {
	public enum Controller { None, LTouch, RTouch, Touch, LTrackedRemote, RTrackedRemote, Active }

	public enum Button { One, PrimaryIndexTrigger }

	public static Controller activeController;

	public static Controller GetActiveController () {
		return activeController;
	}

	public static bool GetDown (Button button, Controller controller) {
		return false;
	}

	public static bool Get (Button button, Controller controller) {
		return false;
	}
}

public class OVRCameraRig : Component {
	public Transform centerEyeAnchor, leftHandAnchor, rightHandAnchor;
}

public class OVRInputModule : Component {
	public Transform rayTransform;
}

public class OVRGazePointer : Component {
	public static OVRGazePointer instance { get { return FindObjectOfType<OVRGazePointer> (); } }
	public Transform rayTransform;
}

public class OVRRaycaster : Behaviour { }
