// The host's part around the player scene: the menu's hand-over, the player loop and typed input.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using ixrivik;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;

// With a JSON VideoModel, do what the menu does before it opens the player.
if (args.Length > 0) {
	// args[0] is a path to a JSON file, and its contents are turned into a VideoModel; both
	// statics are set before Scene.Load so the scene sees them when it loads.
	MainMenu.currentVideoModel = JsonConvert.DeserializeObject<VideoModel> (File.ReadAllText (args[0]));
	VR.hasStartedFromAnotherScene = true;
}
VR vr = Scene.Load ();
Loop.Frame (1f / 72);
Console.WriteLine (Status ());
string line;
while ((line = Console.ReadLine ()) != null) {
	string[] words = line.Trim ().Split (' ');
	try {
		switch (words[0]) {
		case "wait":
			// Invariant culture makes "0.5" parse the same under any locale; a missing argument
			// throws, and the catch below prints it.
			Loop.Run (float.Parse (words[1], CultureInfo.InvariantCulture));
			break;
		case "key":
			Input.Press (words[1]);
			break;
		case "look":
			// words[1] is yaw and words[2] is pitch, so "look 90 10" gives eulerAngles (10, 90,
			// 0).
			Camera.main.transform.eulerAngles = new Vector3 (float.Parse (words[2], CultureInfo.InvariantCulture), float.Parse (words[1], CultureInfo.InvariantCulture), 0);
			break;
		case "controller":
			// Matching ignores case, so "rtouch" selects RTouch.
			OVRInput.activeController = Enum.Parse<OVRInput.Controller> (words[1], true);
			break;
		default:
			// A public method of VR, as a UI button's click calls it, with its string argument.
			MethodInfo method = typeof (VR).GetMethod (words[0]) ?? throw new ArgumentException ("unknown command " + words[0]);
			string argument = string.Join (" ", words.Skip (1));
			// Every string parameter receives the rest of the line, and any other parameter gets
			// null; "Foo a b" passes "a b".
			method.Invoke (vr, method.GetParameters ().Select (p => p.ParameterType == typeof (string) ? argument : null).ToArray ());
			break;
		}
	} catch (Exception e) {
		// Invoke wraps the method's own exception, so the inner message is printed, and the loop
		// goes on.
		Console.WriteLine ("! " + (e.InnerException ?? e).Message);
	}
	// One frame of 1/72 s runs after every line, even a failed one.
	Loop.Frame (1f / 72);
	Console.WriteLine (Status ());
}

string Status () {
	string thumbnail = vr.thumbnailRect.gameObject.activeInHierarchy ? vr.thumbnailRect.GetComponent<UnityEngine.UI.Image> ().sprite?.name + " at " + vr.currentPositionText.text : "off";
	// Lists by name only the notices whose own object is active, comma-separated; empty when none
	// are.
	string notices = string.Join (",", new[] { vr.bufferingMessage, vr.banners, vr.internetNotification, vr.removePhoneNotification, vr.videoUnavailable }.Where (g => g.activeSelf).Select (g => g.name));
	return $"position {vr.positionText.text} / {vr.durationText.text} | canvas {(vr.UIcanvas.activeSelf ? "shown" : "hidden")} | 2D controls {(vr.controls2D.activeInHierarchy ? "on" : "off")} alpha {vr.controls2D.GetComponent<CanvasGroup> ().alpha:0.00} | radial {(vr.selectionRadial.gameObject.activeSelf ? "on" : "off")} | thumbnail {thumbnail} | notices {notices} | scene {SceneManager.loadedScene ?? "-"} | player {vr.mediaPlayer.gameObject.name}";
}
