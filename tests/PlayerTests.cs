/*
 * Runs the player scene built by Scene.Load through the player loop and checks what the player
 * shows and does. Each test gets a fresh temp directory that serves as both the stream base and
 * persistentDataPath, holding a 125.4 s playlist. Play loads the scene, optionally as if the menu
 * handed over a VideoModel. It then runs 0.1 s (7 frames of 1/72 s), so that Start runs and the
 * media is read. Tests then advance time with Loop.Run or Loop.Frame, turn the camera, and assert
 * on VR's fields, the media clock and PlayerPrefs.txt.
 */
using System;
using System.Buffers.Binary;
using System.Globalization;
using System.IO;
using I2.Loc;
using ixrivik;
using RenderHeads.Media.AVProVideo;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

// Each test loads the player scene as the host does and runs its loop.
public class PlayerTests : IDisposable {
	readonly string dir = Directory.CreateTempSubdirectory ().FullName;
	readonly string playlist;

	/// <summary>
	/// MainMenu, Application, VR and the loop keep static state across tests, so each value is set
	/// back here; for the same reason tests never run in parallel.
	/// </summary>
	public PlayerTests () {
		MainMenu.streamBaseURL = dir + "/";
		Application.persistentDataPath = dir;
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		CultureInfo.CurrentUICulture = new CultureInfo ("en-US");
		VR.hasStartedFromAnotherScene = false;
		playlist = Path.Combine (Directory.CreateDirectory (Path.Combine (dir, "two_drops_of_patience", "english")).FullName, "playlist_ultrahd.m3u8");
		// The segments add up to 60 + 60 + 5.4 = 125.4 s, that is 125400 ms, shown as 2:05.
		File.WriteAllText (playlist, "#EXTM3U\n#EXTINF:60.0,\na.ts\n#EXTINF:60.0,\nb.ts\n#EXTINF:5.4,\nc.ts\n#EXT-X-ENDLIST\n");
	}

	public void Dispose () {
		Directory.Delete (dir, true);
	}

	// An MP4 header: only the mvhd box, which holds the duration.
	void Mp4 (string fileName, uint timescale, uint duration) {
		// The 28 bytes are a zero box size, then "mvhd" at offset 4 and version byte 0 at offset
		// 8. MediaPlayer therefore reads the timescale at 4 + 16 = 20 and the duration at 24. For
		// example, 42000 units at 1000 per second give 42000 ms.
		byte[] data = new byte[28];
		"mvhd"u8.CopyTo (data.AsSpan (4));
		BinaryPrimitives.WriteUInt32BigEndian (data.AsSpan (20), timescale);
		BinaryPrimitives.WriteUInt32BigEndian (data.AsSpan (24), duration);
		File.WriteAllBytes (Path.Combine (dir, fileName), data);
	}

	static VR Play (VideoModel fromMenu = null) {
		if (fromMenu != null) {
			MainMenu.currentVideoModel = fromMenu;
			VR.hasStartedFromAnotherScene = true;
		}
		VR vr = Scene.Load ();
		Loop.Run (0.1f);
		return vr;
	}

	[Fact]
	public void Start_TurnsOculusOn_AndOpensTheDefaultStream_InTheSystemLanguage () {
		CultureInfo.CurrentUICulture = new CultureInfo ("de-DE");
		VR vr = Play ();
		Assert.True (vr.oculusVRObjects[0].activeSelf && vr.oculusVRRaycaster.enabled);
		Assert.False (vr.googleVRObjects[0].activeSelf || vr.googleVRRaycasterG.enabled || vr.googleVRRaycasterP.enabled);
		Assert.False (vr.UIcanvas.activeSelf);
		// 125400 can only come from the playlist the constructor writes.
		Assert.Equal (125400, vr.mediaPlayer.Info.GetDurationMs ());
		Assert.Equal ("german", MainMenu.lang);
		Assert.Equal ("german", LocalizationManager.CurrentLanguage);
		Assert.False (vr.internetNotification.activeSelf);
	}

	[Fact]
	public void Start_Offline_InAnUnmatchedLanguage_ShowsTheInternetNotice_InEnglish () {
		// Dutch has no SystemLanguage value, so systemLanguage gives Unknown and english is
		// expected.
		CultureInfo.CurrentUICulture = new CultureInfo ("nl-NL");
		Application.internetReachability = NetworkReachability.NotReachable;
		VR vr = Play ();
		Assert.True (vr.internetNotification.activeSelf);
		Assert.Equal ("english", MainMenu.lang);
	}

	[Fact]
	public void FilmStarts_ShowsItsDuration_AndHidesBannersAndBuffering () {
		VR vr = Play ();
		Assert.Equal ("2:05", vr.durationText.text);
		Assert.Equal (125400, vr.timeline.maxValue);
		Assert.False (vr.banners.activeSelf || vr.bufferingMessage.activeSelf);
		// 144 more frames bring the clock to just over 2 s, which shows as 0:02.
		Loop.Run (2);
		Assert.Equal ("0:02", vr.positionText.text);
	}

	[Fact]
	public void UnreadableStream_KeepsTheBufferingMessage () {
		// Nothing exists under absent/, so MediaPlayer logs a warning and raises Error instead of
		// ReadyToPlay.
		MainMenu.streamBaseURL = dir + "/absent/";
		VR vr = Play ();
		Assert.True (vr.bufferingMessage.activeSelf);
		Assert.Equal ("", vr.durationText.text);
	}

	[Fact]
	public void LocalFilmFromTheMenu_PlaysTheLanguageFile_InTheAmbisonicPlayer () {
		Mp4 ("german_film.mp4", 1000, 42000);
		VR vr = Play (new VideoModel { videoId = "7", videoFilename = "film.mp4", currentLanguage = "german", multilanguage = true, ambisonic = true, steroscopic = "leftright" });
		Assert.Same (vr.mediaPlayerAmbisonic, vr.mediaPlayer);
		Assert.False (vr.mediaPlayerDefault.gameObject.activeSelf);
		Assert.Equal (StereoPacking.LeftRight, vr.mediaPlayer.m_StereoPacking);
		Assert.Equal ("0:42", vr.durationText.text);
	}

	[Fact]
	public void AbsentLocalFileFromTheMenu_OpensNothing () {
		Mp4 ("german_film.mp4", 1000, 42000);
		// Only german_film.mp4 exists and this model leaves multilanguage unset, so a duration of
		// 0 means nothing was opened.
		VR vr = Play (new VideoModel { videoFilename = "film.mp4", currentLanguage = "german", ambisonic = true });
		Assert.Equal (0, vr.mediaPlayer.Info.GetDurationMs ());
		Assert.True (vr.bufferingMessage.activeSelf);
	}

	[Fact]
	public void SpaceKey_PausesHalfASecondLater_InFrontOfTheCamera_AndPlayButtonClickPlaysAfterTheGuard () {
		VR vr = Play ();
		Camera.main.transform.eulerAngles = new Vector3 (0, 90, 0);
		Input.Press ("space");
		// 0.4 s is 29 frames, still before the UI appears; it is shown after another 14 frames.
		// Yaw 90° gives forward (1, 0, 0), so a canvas 3 m ahead sits at x = 3.
		Loop.Run (0.4f);
		Assert.False (vr.UIcanvas.activeSelf);
		Loop.Run (0.2f);
		Assert.True (vr.UIcanvas.activeSelf);
		Assert.Equal (3, vr.UIcanvas.transform.position.x, 3);
		Assert.Equal (90, vr.UIcanvas.transform.eulerAngles.y);
		long paused = vr.mediaPlayer.Control.GetCurrentTimeMs ();
		// The first click comes too early and is expected to leave the clock where it paused; the
		// second one plays.
		vr.PlayButtonClick ();
		Loop.Run (1);
		Assert.True (vr.UIcanvas.activeSelf);
		Assert.Equal (paused, vr.mediaPlayer.Control.GetCurrentTimeMs ());
		vr.PlayButtonClick ();
		Loop.Run (1);
		Assert.False (vr.UIcanvas.activeSelf);
		Assert.True (vr.mediaPlayer.Control.GetCurrentTimeMs () > paused);
	}

	[Fact]
	public void Seeking_SkipsThirtySeconds_AndGoesToTheTimelineOrThePreviewedSecond () {
		VR vr = Play ();
		vr.Pause ();
		long start = vr.mediaPlayer.Control.GetCurrentTimeMs ();
		vr.FastForward ();
		Assert.Equal (start + 30000, vr.mediaPlayer.Control.GetCurrentTimeMs ());
		vr.Rewind ();
		// From start + 30000, two 30 s rewinds would go below zero, and Seek clamps the result to
		// 0.
		vr.Rewind ();
		Assert.Equal (0, vr.mediaPlayer.Control.GetCurrentTimeMs ());
		vr.timeline.value = 90000;
		vr.SkipToTimeline ();
		Assert.Equal (90000, vr.mediaPlayer.Control.GetCurrentTimeMs ());
		Loop.Run (1);
		// Straight-ahead gaze meets the middle of the 1 m timeline. Half of 125400 is 62700, and
		// the expected 62000 is that position to the whole second.
		vr.OnTimelinePointerClick (null);
		Assert.Equal (62000, vr.mediaPlayer.Control.GetCurrentTimeMs ());
		Assert.False (vr.UIcanvas.activeSelf);
	}

	[Fact]
	public void PositionDisplay_FollowsThePosition () {
		VR vr = Play ();
		vr.Pause ();
		vr.mediaPlayer.Control.Seek (62700);
		Loop.Frame (1f / 72);
		Assert.Equal (62700, vr.timeline.value);
		Assert.Equal ("1:02", vr.positionText.text);
		// 62700 / 125400 of the 400-wide progress rect is 200.
		Assert.Equal (200, vr.progressBar.sizeDelta.x, 3);
	}

	[Fact]
	public void Controls2D_FadeWithTheToggle_AndHideWhenIdle () {
		VR vr = Play (new VideoModel { vrmode = VRModes.None, videoFilename = "film.mp4" });
		CanvasGroup controls = vr.controls2D.GetComponent<CanvasGroup> ();
		Assert.True (vr.canvas2D.activeSelf);
		vr.ToggleControls2D ();
		// 18 frames into the fade the alpha is near half; 22 frames later the controls are off.
		Loop.Run (0.25f);
		Assert.InRange (controls.alpha, 0.4f, 0.6f);
		Loop.Run (0.3f);
		Assert.False (vr.controls2D.activeSelf);
		vr.ToggleControls2D ();
		Loop.Run (0.6f);
		Assert.Equal (1, controls.alpha);
		// Controls that were shown stay up through 4.6 s and are gone by 6.6 s.
		Loop.Run (4);
		Assert.True (vr.controls2D.activeSelf);
		Loop.Run (2);
		Assert.False (vr.controls2D.activeSelf);
	}

	[Fact]
	public void GazeAlongThePausedTimeline_ShowsItsThumbnail_AndLookingAwayHidesIt () {
		VR vr = Play ();
		vr.Pause ();
		Loop.Frame (1f / 72);
		Assert.Equal ("thumb011", vr.thumbnailRect.GetComponent<Image> ().sprite.name);
		Assert.Equal ("1:02", vr.currentPositionText.text);
		// Yaw -4.8° meets the timeline about 0.25 m left of its centre, about a quarter of the way
		// along. A quarter of 125.4 s is about 31 s, hence 0:31.
		Camera.main.transform.eulerAngles = new Vector3 (0, -4.8f, 0);
		Loop.Frame (1f / 72);
		Assert.Equal ("thumb006", vr.thumbnailRect.GetComponent<Image> ().sprite.name);
		Assert.Equal ("0:31", vr.currentPositionText.text);
		// At 30° the ray passes about 1.7 m to the side, well outside the timeline's 0.5 m
		// half-width.
		Camera.main.transform.eulerAngles = new Vector3 (0, 30, 0);
		Loop.Frame (1f / 72);
		Assert.False (vr.thumbnailRect.gameObject.activeSelf);
	}

	[Fact]
	public void GazeOnThePlayButtonWhilePaused_FillsTheRadial_ThenPlays () {
		VR vr = Play ();
		// Pitch -5.7° tilts the ray up by sin 5.7° ≈ 0.099, about 0.3 m at 3 m. That lands inside
		// the play button's 0.25–0.35 m.
		Camera.main.transform.eulerAngles = new Vector3 (-5.7f, 0, 0);
		vr.Pause ();
		Loop.Run (1.5f);
		Assert.True (vr.selectionRadial.gameObject.activeSelf && vr.UIcanvas.activeSelf);
		// By 2.5 s the 2 s fill has completed.
		Loop.Run (1);
		Assert.False (vr.UIcanvas.activeSelf);
		Assert.False (vr.selectionRadial.gameObject.activeSelf);
	}

	[Fact]
	public void GazeOffTheUILayer_StartsNoRadial () {
		VR vr = Play ();
		GameObject wall = new GameObject ("wall");
		// A 1 m box at z = 2 on layer 0 is nearer than the timeline, so it takes the gaze.
		wall.transform.position = new Vector3 (0, 0, 2);
		wall.AddComponent<BoxCollider> ();
		Loop.Run (1);
		Assert.True (vr.thumbnailRect.gameObject.activeSelf);
		Assert.False (vr.selectionRadial.gameObject.activeSelf);
	}

	[Fact]
	public void ControllerRay_FollowsTheActiveHand () {
		Play ();
		OVRCameraRig rig = VR.cameraRig;
		// Each pair is the active controller and the transform the ray is expected to follow.
		foreach ((OVRInput.Controller controller, Transform ray) in new[] { (OVRInput.Controller.RTouch, rig.rightHandAnchor), (OVRInput.Controller.LTouch, rig.leftHandAnchor), (OVRInput.Controller.None, rig.centerEyeAnchor) }) {
			OVRInput.activeController = controller;
			Loop.Frame (1f / 72);
			Assert.Same (ray, OVRGazePointer.instance.rayTransform);
			Assert.Same (ray, VR.inputModule.rayTransform);
		}
	}

	[Fact]
	public void FilmEnd_RecordsThePlay_AndStopsThePlayer () {
		File.WriteAllText (playlist, "#EXTINF:10.5,\na.ts\n");
		VR vr = Play ();
		// 11 s is enough for a 10.5 s film to reach its end.
		Loop.Run (11);
		string[] prefs = File.ReadAllLines (Path.Combine (dir, "PlayerPrefs.txt"));
		Assert.Contains ("Played1=1", prefs);
		Assert.Contains ("PlayFinished=1", prefs);
		Assert.Same (vr.defaultTexture, vr.videoMaterial.mainTexture);
		Assert.True (vr.removePhoneNotification.activeSelf);
		Assert.Equal (0, vr.mediaPlayer.Control.GetCurrentTimeMs ());
	}

	[Fact]
	public void FilmOfTenSecondsOrLess_IsNotEnded () {
		File.WriteAllText (playlist, "#EXTINF:10.0,\na.ts\n");
		VR vr = Play ();
		// MediaPlayer raises FinishedPlaying at 10000 here as well. The expectation is therefore
		// that the player ignores the end of a film this short: no prefs file is written and the
		// clock stays at its end.
		Loop.Run (11);
		Assert.False (File.Exists (Path.Combine (dir, "PlayerPrefs.txt")));
		Assert.Equal (10000, vr.mediaPlayer.Control.GetCurrentTimeMs ());
	}

	[Fact]
	public void CloseFromTheMenu_StopsAndLoadsTheMenu_OutsideItLoadsNoScene () {
		Mp4 ("english_film.mp4", 1000, 60000);
		// No currentLanguage is set, and english_film.mp4 is the only file present.
		VR vr = Play (new VideoModel { videoFilename = "film.mp4" });
		Loop.Run (1);
		vr.CloseButtonClick ();
		Loop.Run (1);
		Assert.Equal ("mainmenu", SceneManager.loadedScene);
		Assert.Equal (0, vr.mediaPlayer.Control.GetCurrentTimeMs ());
		VR.hasStartedFromAnotherScene = false;
		Play ().CloseButtonClick ();
		// Scene.Load's Loop.Reset clears loadedScene, so null means this close loaded no scene.
		Assert.Null (SceneManager.loadedScene);
	}
}
