// The host's part of loading the player scene: what Unity builds from the scene file.
using System;
using System.Reflection;
using ixrivik;
using UnityEngine;
using UnityEngine.UI;
using VRStandardAssets.Utils;

public static class Scene {
	public static VR Load () {
		// Loop.Reset clears every object, wait and key press left by an earlier Load and sets the
		// clock back to frame 0, so a second Load in the same process starts from an empty scene.
		Loop.Reset ();
		VR vr = new GameObject ("VR").AddComponent<VR> ();
		// One object per public field of VR with its component, arrays with one.
		foreach (FieldInfo field in typeof (VR).GetFields (BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)) {
			// An array field gets objects of its element type, so for example a GameObject[] field
			// is filled like a GameObject field.
			Type type = field.FieldType.IsArray ? field.FieldType.GetElementType () : field.FieldType;
			// Value-type fields keep their default value.
			if (type.IsValueType) {
				continue;
			}
			// A GameObject field gets a bare object named after the field. A Component field gets
			// a new object of that name holding the component. Any other class is built with its
			// parameterless constructor.
			object value = type == typeof (GameObject) ? new GameObject (field.Name)
				: type.IsSubclassOf (typeof (Component)) ? new GameObject (field.Name).AddComponent (type)
				: Activator.CreateInstance (type);
			if (field.FieldType.IsArray) {
				Array one = Array.CreateInstance (type, 1);
				one.SetValue (value, 0);
				value = one;
			}
			field.SetValue (vr, value);
		}
		// The default player is the one in use until other code assigns mediaPlayer again.
		vr.mediaPlayer = vr.mediaPlayerDefault;
		vr.fadeSphere.AddComponent<Renderer> ();
		vr.controls2D.AddComponent<CanvasGroup> ();
		// Under canvas2D the controls count as active only while the canvas is active, since
		// activeInHierarchy walks up the parents.
		vr.controls2D.transform.parent = vr.canvas2D.transform;
		vr.thumbnailRect.gameObject.AddComponent<Image> ();
		// This 400 width is what progress positions are measured against: at half the film the bar
		// is 200 wide.
		vr.progressRect.sizeDelta = new Vector2 (400, 20);
		vr.selectionRadial.gameObject.SetActive (false);
		vr.videoUnavailable.SetActive (false);

		OVRCameraRig rig = new GameObject ("OVRCameraRig").AddComponent<OVRCameraRig> ();
		rig.centerEyeAnchor = new GameObject ("CenterEyeAnchor").AddComponent<Camera> ().transform;
		rig.leftHandAnchor = new GameObject ("LeftHandAnchor").transform;
		rig.rightHandAnchor = new GameObject ("RightHandAnchor").transform;
		new GameObject ("OVRInputModule").AddComponent<OVRInputModule> ();
		new GameObject ("OVRGazePointer").AddComponent<OVRGazePointer> ();

		vr.UIcanvas.transform.position = new Vector3 (0, 0, 3);
		// Parenting makes UIcanvas's activity gate these parts. Positions are not relative to the
		// parent, so GazeButton sets their world positions directly.
		foreach (Component child in new Component[] { vr.timeline, vr.thumbnailRect, vr.durationText, vr.positionText, vr.currentPositionText, vr.playButton.transform, vr.pauseButton.transform }) {
			child.transform.parent = vr.UIcanvas.transform;
		}
		// Gaze targets on the UI layer: the timeline is 1 m wide at 3 m, the play button above it.
		GazeButton (vr.timeline.gameObject, new Vector3 (0, 0, 3), new Vector3 (1000, 40, 1)).onClick.AddListener (() => vr.OnTimelinePointerClick (null));
		GazeButton (vr.playButton, new Vector3 (0, 0.3f, 3), new Vector3 (100, 100, 1)).onClick.AddListener (vr.PlayButtonClick);
		return vr;
	}

	static Button GazeButton (GameObject target, Vector3 position, Vector3 size) {
		// Layer 5 is Unity's built-in UI layer.
		target.layer = 5;
		target.transform.position = position;
		// The box size is multiplied by this scale: the timeline's 1000 × 40 becomes 1 m × 0.04 m,
		// and the play button's 100 becomes 0.1 m.
		target.transform.localScale = new Vector3 (0.001f, 0.001f, 0.001f);
		target.AddComponent<VRInteractiveItem> ();
		target.AddComponent<BoxCollider> ().size = size;
		return target.AddComponent<Button> ();
	}
}
