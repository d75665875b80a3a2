/*
 * Plays a single 360° video inside an Oculus VR scene and drives its playback UI. Start resolves a
 * video model and language, pushes the model onto a one-entry playlist stack, and after one frame
 * ShowVideo pops it, picks a media player, and opens a stream URL or a local file. Update then
 * runs every frame: it feeds the player position to the timeline, progress bar and labels, and
 * detects the end of the film, which calls PlayerFinished to show the next entry or Close. It also
 * aims the gaze pointer from the active controller, previews timeline thumbnails, and opens the
 * pause canvas on a button press. Gaze selection runs from VREyeRaycaster through the radial to a
 * synthesized UI click.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using RenderHeads.Media.AVProVideo;
using VRStandardAssets.Utils;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using DG.Tweening;
using UnityEngine.Events;
using TMPro;
using UnityEngine.XR;
using Newtonsoft.Json;
using System.IO;

namespace ixrivik {
	public class VR : MonoBehaviour {

		/// <summary>
		/// Static, so it survives scene loads. When true, Start keeps MainMenu.currentVideoModel as
		/// it is, local files are read from persistentDataPath, and closing loads the mainmenu
		/// scene.
		/// </summary>
		public static bool hasStartedFromAnotherScene = false;
		/// <summary>
		/// The player in use; ShowVideo replaces it with mediaPlayerDefault or mediaPlayerAmbisonic
		/// and moves the event listener to it.
		/// </summary>
		public MediaPlayer mediaPlayer;
		public MediaPlayer mediaPlayerDefault;
		public MediaPlayer mediaPlayerAmbisonic;
		public GameObject fadeSphere;

		public GameObject pauseButton;
		public GameObject playButton;
		public GameObject UIcanvas;
		public GameObject banners;
		public Slider timeline;
		public TextMeshProUGUI durationText;
		public TextMeshProUGUI positionText;
		public TextMeshProUGUI currentPositionText;
		public RectTransform thumbnailRect;
		public GameObject bufferingMessage;
		public GameObject videoSelector;
		public VREyeRaycaster vrEyeRayCaster;
		public SelectionRadial selectionRadial;
		public Image[] videoSpecificLogos;
		public GameObject videoUnavailable;
		public EventSystem eventSystem;
		public Texture2D defaultTexture;
		public Material videoMaterial;
		public GameObject canvas2D;

		public GameObject playButton2D;
		public GameObject pauseButton2D;

		public RectTransform progressBar;
		public RectTransform progressRect;
		public GameObject controls2D;

		public GameObject moveYourPhone2D;

		Material fadeMaterial;
		/// <summary>
		/// World z of the canvas at Start, reused as the radius when ShowUserInterfaceCanvas places
		/// the canvas in front of the viewer.
		/// </summary>
		float originalCanvasDistance;
		bool timelineInitialized;
		bool videoHasEnded;
		bool videoHasStarted;
		/// <summary>
		/// Set together with selectionRadialIsVisible when a gaze first lands on a UI collider.
		/// Update clears both once nothing is under the gaze, so the radial starts only once per
		/// gaze.
		/// </summary>
		bool raycastHitSent;
		bool selectionRadialIsVisible;
		/// <summary>
		/// Second under the pointer on the timeline, set in Update and used by
		/// OnTimelinePointerClick to seek.
		/// </summary>
		int currentThumbSecond;

		/// <summary>
		/// Time.time when the pause canvas was last shown; clicks within uiShowDisactiveTimeout of
		/// it are ignored.
		/// </summary>
		float uiShowedTime;
		public GameObject removePhoneNotification;
		public GameObject internetNotification;

		public GameObject[] googleVRObjects;
		public GameObject[] oculusVRObjects;
		public GvrPointerGraphicRaycaster googleVRRaycasterG;
		public GvrPointerPhysicsRaycaster googleVRRaycasterP;
		public OVRRaycaster oculusVRRaycaster;

		public GameObject[] googleVisualControls;

		bool hasStartedFromExternalApplication;
		List<string> childVideos = new List<string>();
		/// <summary>
		/// Videos waiting to be shown, popped by LoadDevice and PlayerFinished. CreatePlaylist
		/// leaves exactly one entry in it.
		/// </summary>
		Stack<VideoModel> playList = new Stack<VideoModel>();

		RaycastHit rayCastHit;
		bool ambisonicHack;
		Vector2 lastGVRTouch;
		/// <summary>
		/// Milliseconds added or removed by FastForward and Rewind, so 30 s by default.
		/// </summary>
		public int skipAmount = 30000;

		/// <summary>
		/// Starts at -1 so the first thumbnail id, which is at least 1, always differs and loads a
		/// sprite.
		/// </summary>
		int lastThumbImageId = -1;

		/// <summary>
		/// Index 1 ("english") is the fallback position used by Start.
		/// </summary>
		private string[] validLanguages = new string[] { "german", "english", "french", "spanish", "italian", "japanese", "korean", "portuguese", "chinese" };

		public void RequestPermission() {
			// The three callbacks below have empty bodies, so the request's outcome does not
			// change anything here.
			UniAndroidPermission.RequestPermission (AndroidPermission.WRITE_EXTERNAL_STORAGE, OnAllow, OnDeny, OnDenyAndNeverAskAgain);
		}

		void OnAllow() {
		}

		void OnDeny() {
		}

		void OnDenyAndNeverAskAgain() {
		}

		public class VideoResult {
			public string videoId;
			public bool isWatched;
		}

		void Awake() {
			// With isOVR set to true, the Oculus objects and raycaster are enabled and the Google
			// VR ones disabled.
			bool isOVR = true;
			foreach(GameObject g in googleVRObjects) {
				g.SetActive (!isOVR);
			}
			foreach(GameObject g in oculusVRObjects) {
				g.SetActive (isOVR);
			}
			googleVRRaycasterG.enabled = !isOVR;
			googleVRRaycasterP.enabled = !isOVR;
			oculusVRRaycaster.enabled = isOVR;

			// The pause canvas starts hidden; ShowUserInterfaceCanvas(true) is the only place that
			// shows it.
			UIcanvas.SetActive (false);

			OVRManager.tiledMultiResLevel = OVRManager.TiledMultiResLevel.LMSHigh;
			OVRManager.display.displayFrequency = 72.0f;
		}

		IEnumerator EntitlementCheck() {
			Debug.Log ("Entitlement check 1");
			// Initialize the Oculus Platform SDK. This must happen before any other calls
			// to the SDK can happen.
			try
			{
				Oculus.Platform.Core.AsyncInitialize("OCULUS_APP_ID");
			}
			catch (UnityException e)
			{
				Debug.LogError("Platform failed to initialize due to exception.");
				Debug.LogException(e);
				// Immediately quit the application.
				UnityEngine.Application.Quit();
			}

			Debug.Log ("Entitlement check 2");
			// This should not be required, but is here to help ensure the Oculus async initializer gets more than a few frames to respond 
			yield return new WaitForSeconds(10f);

			Debug.Log ("Entitlement check 3");
			// Next we need to run the entitlement check. This ensures that if the user
			// got this app through app sharing from a different account we can ask them
			// to purchase the app.
			try
			{
				Oculus.Platform.Entitlements.IsUserEntitledToApplication().OnComplete(GetEntitlementCallback);
			}
			catch (UnityException e)
			{
				Debug.LogError("Platform failed to initialize due to exception.");
				Debug.LogException(e);
				// Immediately quit the application.
				UnityEngine.Application.Quit();
			}
			Debug.Log ("Entitlement check 4");
		}

		/// <summary>
		/// Receives the result of IsUserEntitledToApplication and quits the application when the
		/// message reports an error.
		/// </summary>
		void GetEntitlementCallback(Oculus.Platform.Message msg)
		{
			Debug.Log ("Entitlement check 5");
			if (msg.IsError)
			{
				Debug.LogError ("You are NOT entitled to use this app.");
				// If the user is not entitled give 'em the boot!
				UnityEngine.Application.Quit();
			}
			else
			{
				Debug.Log ("You are entitled to use this app.");
			}

		}

		string jsonUri = string.Empty;

		void Start() {
			removePhoneNotification.SetActive (false);
			internetNotification.SetActive (false);

			if (!hasStartedFromAnotherScene) {
				// When jsonExtra holds JSON, the model is deserialized from it and storage
				// permission is requested; otherwise a default streamed top-bottom model using the
				// system language is built.
				string jsonExtra = string.Empty;

				Debug.Log ("jsonExtra = " + jsonExtra);

				Debug.Log ("jsonUri = " + jsonUri);

				MainMenu.currentVideoModel = new VideoModel ();

				if (!string.IsNullOrEmpty (jsonExtra)) {
					MainMenu.currentVideoModel = JsonConvert.DeserializeObject<VideoModel> (jsonExtra);
					RequestPermission ();
					hasStartedFromExternalApplication = true;
				} else {
					MainMenu.currentVideoModel.vrmode = VRModes.GearVR;
					MainMenu.currentVideoModel.videoId = "1";
					MainMenu.currentVideoModel.videoFilename = "two_drops_of_patience.mp4";
					MainMenu.currentVideoModel.multilanguage = false;
					MainMenu.currentVideoModel.steroscopic = "topbottom";
					MainMenu.currentVideoModel.isStream = true;
					MainMenu.currentVideoModel.currentLanguage = Application.systemLanguage.ToString ().ToLower ();
					hasStartedFromExternalApplication = false;
				}
			}
			// For a stream with no network, a notice is shown, but loading still goes ahead.
			if (MainMenu.currentVideoModel.isStream && Application.internetReachability == NetworkReachability.NotReachable) {
				internetNotification.SetActive (true);
			}

			// The loop does not break, so the last match wins. For example, "french" gives index
			// 2. Any name not in the list, such as "chinesesimplified" from the system language,
			// falls back to "english" at index 1.
			if (!string.IsNullOrEmpty(MainMenu.currentVideoModel.currentLanguage)) {
				bool found = false;
				int languagePosition = 1;
				for(int i = 0; i < validLanguages.Length; i ++) {
					if (validLanguages[i].Equals(MainMenu.currentVideoModel.currentLanguage)) {
						found = true;
						languagePosition = i;

					}
				}

				if (!found) {
					MainMenu.currentVideoModel.currentLanguage = "english";
					languagePosition = 1;
				}
				I2.Loc.LocalizationManager.CurrentLanguage = validLanguages [languagePosition];
				MainMenu.lang = validLanguages [languagePosition];
			}

			XRSettings.eyeTextureResolutionScale = 1.5f;

			Input.backButtonLeavesApp = false;

			Screen.sleepTimeout = SleepTimeout.NeverSleep;

			// This must run before any ShowUserInterfaceCanvas(true) call, which uses it as the
			// distance.
			originalCanvasDistance = UIcanvas.transform.position.z;
			fadeMaterial = fadeSphere.GetComponent<Renderer> ().material;
			fadeMaterial.color = Color.black;
			// The playlist is filled before LoadDevice pops it a frame later, so the Pop below
			// never meets an empty stack.
			CreatePlaylist (MainMenu.currentVideoModel);


			switch (MainMenu.currentVideoModel.vrmode) {
			case VRModes.Cardboard:
				canvas2D.SetActive (false);
				StartCoroutine (LoadDevice ("Cardboard"));
				break;
			case VRModes.GearVR:
				canvas2D.SetActive (false);
				StartCoroutine (LoadDevice ("Oculus"));
				break;
			case VRModes.DayDream:
				canvas2D.SetActive (false);
				StartCoroutine (LoadDevice ("Daydream"));
				break;
			case VRModes.None:
				canvas2D.SetActive (true);
				playButton2D.SetActive (false);
				pauseButton2D.SetActive (true);
				StartCoroutine (LoadDevice ("None"));
				break;
			}

			// Starts the idle timer that Update uses to fade out the 2D controls after 5 seconds.
			_lastInterractionTime = Time.realtimeSinceStartup;
		}

		public void json(string json) {
			Debug.LogWarning ("listener rec json = " + json);
		}

		public void uri(string uri) {
			Debug.LogWarning ("listener rec uri = " + uri);
		}

		void OnEnable() {
			// Binds to the player assigned in the inspector; ShowVideo later drops all listeners
			// and rebinds the one it chooses.
			mediaPlayer.Events.AddListener (OnVideoEvent);
			vrEyeRayCaster.OnRaycasthit += HandleRayCastHit;
			selectionRadial.OnSelectionComplete += HandleSelected;
		}

		public void HandleRayCastHit (RaycastHit hit) {
			// Layer 5 is Unity's built-in UI layer, so only hits on UI colliders start the
			// selection radial.
			if (hit.collider.gameObject.layer == 5) {
				if (!raycastHitSent) {
					selectionRadial.Show ();
					selectionRadial.SendMessage ("HandleDown");
					raycastHitSent = true;
					selectionRadialIsVisible = true;
				}
				rayCastHit = hit;
			}
		}

		/// <summary>
		/// Called when the radial fills. It sends pointer-down and click to the gazed object as if
		/// it were clicked, then sends a deselect to the selected object. Nothing happens if the
		/// gaze has left every interactible.
		/// </summary>
		void HandleSelected () {
			if (vrEyeRayCaster.CurrentInteractible == null) {
				return;
			}
			GameObject go = vrEyeRayCaster.CurrentInteractible.gameObject;

			PointerEventData pointerData = new PointerEventData(EventSystem.current);
			pointerData.position = rayCastHit.point;
			EventSystem.current.SetSelectedGameObject(go);
			ExecuteEvents.ExecuteHierarchy(go, pointerData, ExecuteEvents.pointerDownHandler);
			ExecuteEvents.ExecuteHierarchy(go, pointerData, ExecuteEvents.pointerClickHandler);
			ExecuteEvents.ExecuteHierarchy(EventSystem.current.currentSelectedGameObject, pointerData, ExecuteEvents.deselectHandler);
		}

		IEnumerator LoadDevice(string newDevice) {
			// Waits one frame before popping and showing the first playlist entry.
			yield return null;

			ShowVideo (playList.Pop ());
			yield break;
		}

		/// <summary>
		/// Pauses the player two end-of-frames after starting and resumes it two end-of-frames
		/// later.
		/// </summary>
		IEnumerator AmbisonicHack() {
			yield return new WaitForEndOfFrame ();
			yield return new WaitForEndOfFrame ();
			mediaPlayer.Pause ();
			yield return new WaitForEndOfFrame ();
			yield return new WaitForEndOfFrame ();
			mediaPlayer.Play ();
		}
		public void OnVideoEvent(MediaPlayer mp, MediaPlayerEvent.EventType et, ErrorCode errorCode) {
			Debug.Log ("OnVideoEvent " + et + " error =" + errorCode);
			switch (et) {
			case MediaPlayerEvent.EventType.ReadyToPlay:
				// Files are opened without auto-play, so playback starts here once the player is
				// ready, besides the Play call in ShowVideo.
				mediaPlayer.Control.Play ();
				break;
			case MediaPlayerEvent.EventType.Started:
				videoHasStarted = true;
				// Builds an m:ss label, for example 125000 ms gives 125 s and "2:05". The timeline
				// max is set in milliseconds, so slider values are positions in ms.
				int durationInSeconds = (int)(mp.Info.GetDurationMs () / 1000f);
				durationText.text = string.Format ("{0}:{1:D2}", durationInSeconds / 60, durationInSeconds % 60);
				timeline.maxValue = mp.Info.GetDurationMs ();
				timelineInitialized = true;

				banners.SetActive (false);
				videoHasEnded = false;
				videoHasStarted = true;
				bufferingMessage.SetActive (false);
				break;
			// Nothing happens here; the end of a film is detected by position in Update.
			case MediaPlayerEvent.EventType.FinishedPlaying:
				break;
			}
		}

		bool playerFinishedCalled = false;

		void PlayerFinished() {
			Debug.Log("!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!! finishing playing + " + MainMenu._currentVideoId);
			// Records the finished video both as a per-id flag and as the last finished id, and
			// saves at once.
			PlayerPrefs.SetInt("Played" + MainMenu._currentVideoId, 1);
			PlayerPrefs.SetString ("PlayFinished", MainMenu._currentVideoId);
			PlayerPrefs.Save ();

			videoHasEnded = true;
			videoHasStarted = false;
			// Puts the default texture back on the video material so the last frame does not stay
			// on screen between videos.
			videoMaterial.mainTexture = defaultTexture;
			// If no entry is left, the viewer leaves; otherwise the next entry is shown with a
			// fresh timeline.
			if (playList == null || playList.Count == 0) {
				if (!hasStartedFromAnotherScene) {
					removePhoneNotification.SetActive (true);
				}
				Close ();
			} else {
				timelineInitialized = false;
				videoSelector.SetActive (false);
				ShowVideo (playList.Pop ());
			}
		}

		private void CreatePlaylist(VideoModel videoModel) {
			playList = new Stack<VideoModel>();
			playList.Push (videoModel);
		}

		private void ShowVideo(VideoModel videoModel) {
			// All listeners are removed before switching players, so the old player stops raising
			// events here and only the chosen one is bound below.
			mediaPlayer.Events.RemoveAllListeners();
			mediaPlayer.gameObject.SetActive (false);
			// The ambisonic player is used only for local ambisonic files; streams always use the
			// default player.
			if (videoModel.ambisonic && !videoModel.isStream) {
				mediaPlayer = mediaPlayerAmbisonic;
			} else {
				mediaPlayer = mediaPlayerDefault;
			}
			mediaPlayer.Events.AddListener (OnVideoEvent);

			mediaPlayer.gameObject.SetActive (true);

			videoHasEnded = false;
			videoHasStarted = false;
			timelineInitialized = false;
			ShowUserInterfaceCanvas (false);
			StartCoroutine (FadeScreen (1f, 0f, 1f));

			string videoURL = string.Empty;

			string appSpecDir = Application.persistentDataPath;
			string lang = MainMenu.lang;
			// Single-language videos are always looked up under "english". A local path is the
			// data directory plus lang and "_" before the file name, for example
			// "english_clip.mp4".
			if (!videoModel.multilanguage) {
				lang = "english";
			}
			string fileName = lang + "_" + videoModel.videoFilename;
			var pathOfFile = Path.Combine (appSpecDir, fileName);

			Debug.Log ("Video file " + pathOfFile +" video model = " + JsonConvert.SerializeObject(videoModel));
			Debug.Log ("ShowVideo 1");

			SetSteroScopicSettings(videoModel);
			Debug.Log ("ShowVideo 2");
			if (videoModel.isStream) {
				if (videoModel.multilanguage) {
					// The stream URL uses the file name without its extension as a folder, for
					// example "clip.mp4" in French gives streamBaseURL +
					// "clip/french/playlist_ultrahd.m3u8".
					videoURL = MainMenu.streamBaseURL + Path.GetFileNameWithoutExtension (videoModel.videoFilename) + "/" + MainMenu.lang + "/playlist_ultrahd.m3u8";
				} else {
					videoURL = MainMenu.streamBaseURL + Path.GetFileNameWithoutExtension (videoModel.videoFilename) + "/english/playlist_ultrahd.m3u8";
				}
				Debug.Log ("Load Video " + videoURL);
				
				mediaPlayer.OpenVideoFromFile(MediaPlayer.FileLocation.AbsolutePathOrURL, videoURL, false);
			} else {
				// When a local file is launched from the menu scene but is absent, nothing is
				// opened and the unavailable message is shown. The Play call after this block then
				// acts on whatever the player already holds.
				if (hasStartedFromAnotherScene) {
					if (File.Exists (pathOfFile)) {
						Debug.Log ("File exists, play " + pathOfFile);
						mediaPlayer.OpenVideoFromFile (MediaPlayer.FileLocation.AbsolutePathOrURL, pathOfFile, false);
					} else {
						videoUnavailable.SetActive (true);
					}
				} else {
					Debug.Log ("File doesn't exists, play " + jsonUri);
					mediaPlayer.OpenVideoFromFile (MediaPlayer.FileLocation.AbsolutePathOrURL, jsonUri, false);
				}
			}
			mediaPlayer.Control.Play ();			
		}

		/// <summary>
		/// Maps the model's packing string to the player's stereo packing; any other value, null
		/// included, means mono.
		/// </summary>
		void SetSteroScopicSettings(VideoModel videoModel) {
			if (videoModel.steroscopic == "topbottom") {
				mediaPlayer.m_StereoPacking = StereoPacking.TopBottom;
			} else if (videoModel.steroscopic == "leftright") {
				mediaPlayer.m_StereoPacking = StereoPacking.LeftRight;
			} else {
				mediaPlayer.m_StereoPacking = StereoPacking.None;
			}
		}

		public void ToggleControls2D() {
			_lastInterractionTime = Time.realtimeSinceStartup;
			// Hiding fades alpha to 0 over 0.5 s and deactivates the object when the fade
			// completes. Showing activates it first so the fade-in to 1 is visible.
			CanvasGroup cg = controls2D.GetComponent<CanvasGroup> ();
			if (controls2D.activeSelf) {
				DOTween.To (()=> {
					return cg.alpha;	
				}, x=> {
					cg.alpha = x;
				}, 0, 0.5f).OnComplete(()=>{
					controls2D.SetActive (false);
				});

			} else {
				controls2D.SetActive (true);
				DOTween.To (()=> {
					return cg.alpha;	
				}, x=> {
					cg.alpha = x;
				}, 1, 0.5f).OnComplete(()=>{
					_lastInterractionTime = Time.realtimeSinceStartup;
				});
			}
		}

		public void Pause() {
			Debug.Log ("Pause");
			// Showing the canvas stamps uiShowedTime, which arms the click guard in
			// PlayButtonClick and OnTimelinePointerClick.
			ShowUserInterfaceCanvas (true);
			pauseButton2D.SetActive (false);
			playButton2D.SetActive (true);
			mediaPlayer.Control.Pause ();
			_lastInterractionTime = Time.realtimeSinceStartup;
		}


		float uiShowDisactiveTimeout = 0.5f;

		public void PlayButtonClick() {
			Debug.Log ("timeout = " + (Time.time - uiShowedTime));
			// For example, with the canvas shown at 10.0 s, a click at 10.3 s is dropped and a
			// click at 10.6 s resumes playback.
			if (Time.time - uiShowedTime < uiShowDisactiveTimeout) {
				return;
			}
			Play ();
		}

		public void CloseButtonClick() {
			Debug.Log ("Close button click");
			StartCoroutine (ReturnToMenuAsync());
		}

		public void Play() {
			Debug.Log ("Play");
			playButton2D.SetActive (false);
			pauseButton2D.SetActive (true);
			mediaPlayer.Control.Play ();
			ShowUserInterfaceCanvas (false);
			_lastInterractionTime = Time.realtimeSinceStartup;
		}

		public void Close() {
			StartCoroutine (ReturnToMenuAsync());
		}

		public void FastForward()
		{
			mediaPlayer.Control.Seek(mediaPlayer.Control.GetCurrentTimeMs() + skipAmount);
			Debug.Log ("FF");
		}

		public void Rewind()
		{
			mediaPlayer.Control.Seek(mediaPlayer.Control.GetCurrentTimeMs() - skipAmount);
		}

		public void SkipToTimeline() {
			Debug.Log ("Skip To : " + timeline.value);
			// The slider range is in milliseconds, so its value can be passed to Seek as it is.
			mediaPlayer.Control.Seek(timeline.value);
		}
		/**
		* Sets the screen orientation.
		* @param {ScreenOrientation} screenOrientation - Landscape, Portrait.
		*/
		private void SetScreenOrientation(ScreenOrientation screenOrientation) {
			// All autorotation is turned off before the orientation is set, so the screen stays in
			// the one requested.
			Screen.autorotateToLandscapeLeft = false;
			Screen.autorotateToLandscapeRight = false;
			Screen.autorotateToPortrait = false;
			Screen.autorotateToPortraitUpsideDown = false;
			Screen.orientation = screenOrientation;
		}

		private IEnumerator ReturnToMenuAsync() {
			// The player is stopped and unbound first. When the video was not launched from the
			// menu scene, the viewer stays in this scene.
			mediaPlayer.Stop ();
			mediaPlayer.Events.RemoveListener (OnVideoEvent);

			Debug.Log ("hasStartedFromAnotherScene = " + hasStartedFromAnotherScene);
			if (hasStartedFromAnotherScene) {
				Debug.Log ("return to main menu");
				SceneManager.LoadScene ("mainmenu");
			}
			yield return null;
		}

		void ShowConfirmQuitMenu() {
			Debug.Log("[PlatformUI-ConfirmQuit] Showing @ " + Time.time);

			// Opens the Oculus platform's confirm-quit dialog.
			OVRManager.PlatformUIConfirmQuit();
		}


		/// By default, we grab the first instance we find in the scene.
		public static OVRCameraRig cameraRig {
			get {
				// Each access searches the scene, and Update reads this several times per frame.
				// It returns null when no rig is present.
				return FindObjectOfType<OVRCameraRig> ();
			}
		}

		/// By default, we grab the first instance we find in the scene.
		public static OVRInputModule inputModule {
			get {
				return FindObjectOfType<OVRInputModule> ();
			}
		}
		/// <summary>
		/// Realtime stamp of the last UI interaction; Update hides the 2D controls once it is more
		/// than 5 s old.
		/// </summary>
		float _lastInterractionTime;
		void Update() {
			
			// The stamp is reset here too, so one idle period starts only one fade-out.
			if (controls2D.activeSelf &&  Time.realtimeSinceStartup - _lastInterractionTime > 5) {
				_lastInterractionTime = Time.realtimeSinceStartup;
				CanvasGroup cg = controls2D.GetComponent<CanvasGroup> ();
				DOTween.To (()=> {
					return cg.alpha;	
				}, x=> {
					cg.alpha = x;
				}, 0, 0.5f).OnComplete(()=>{
					controls2D.SetActive (false);
				});
			}

			if (mediaPlayer != null && mediaPlayer.Control != null) {
				timeline.value = mediaPlayer.Control.GetCurrentTimeMs ();
				int positionInSeconds = (int)(mediaPlayer.Control.GetCurrentTimeMs () / 1000f);	
				positionText.text = string.Format ("{0}:{1:D2}", positionInSeconds / 60, positionInSeconds % 60);
			}
			
			// Treats the film as finished once playback is within 100 ms of the duration, and only
			// for films longer than 10 seconds, so a player that still reports a zero or tiny
			// duration while loading does not end the film at once. The guard flag calls
			// PlayerFinished once per end, until the position leaves the end again.
			if (mediaPlayer.Control.GetCurrentTimeMs() >= mediaPlayer.Info.GetDurationMs() - 100 && mediaPlayer.Info.GetDurationMs() > 10000) {
				if (!playerFinishedCalled) {
					playerFinishedCalled = true;
					PlayerFinished ();
				}
			} else {
				playerFinishedCalled = false;
			}

			OVRInput.Controller activeController = OVRInput.GetActiveController();
			Transform currentRaycaster = cameraRig.centerEyeAnchor;

			// The pointer follows the head unless a left or right controller is active. Both Touch
			// controllers together use the right hand.
			if (activeController == OVRInput.Controller.LTouch || activeController == OVRInput.Controller.LTrackedRemote) { 
				currentRaycaster = cameraRig.leftHandAnchor;
			}
			if (activeController == OVRInput.Controller.RTouch || activeController == OVRInput.Controller.RTrackedRemote) { 
				currentRaycaster = cameraRig.rightHandAnchor;
			}
			if (activeController == OVRInput.Controller.Touch) {
				currentRaycaster = cameraRig.rightHandAnchor;
			}

			OVRGazePointer.instance.rayTransform = currentRaycaster;
			inputModule.rayTransform = currentRaycaster;
			RaycastHit raycastHit;
			Ray raycastRay = new Ray(currentRaycaster.position, currentRaycaster.forward);

			if (Physics.Raycast(raycastRay, out raycastHit)) {
				thumbnailRect.gameObject.SetActive (true);

				// The hit point in the hit object's local space gives the thumbnail's x. The ratio
				// treats local x from -500 to 500 as the start to the end of the film.
				Vector3 normalizedPos = raycastHit.transform.InverseTransformPoint (raycastHit.point);
				thumbnailRect.localPosition = new Vector3 (normalizedPos.x, thumbnailRect.localPosition.y, thumbnailRect.localPosition.z);

				float ratio = (normalizedPos.x + 500f) / 1000f;
				if (mediaPlayer != null && mediaPlayer.Control != null) {
					float dur = mediaPlayer.Info.GetDurationMs ();
					// For example, x = 0 gives ratio 0.5; with a 120000 ms film that is second 60,
					// image id 60 / 6 + 1 = 11, and sprite "thumb011". Each image covers 6
					// seconds.
					int thumbSecond = (int)(dur * ratio / 1000f);
					currentThumbSecond = thumbSecond;

					int thumbImageId = (thumbSecond / 6) + 1;

					// A sprite is loaded from Resources only when the pointer moves into another
					// 6-second block.
					if (lastThumbImageId != thumbImageId) {
						thumbnailRect.GetComponent<Image> ().sprite = Resources.Load (string.Format ("thumb{0:d3}", thumbImageId), typeof(Sprite)) as Sprite;
						lastThumbImageId = thumbImageId;
					}
					currentPositionText.text = string.Format ("{0}:{1:D2}", thumbSecond / 60, thumbSecond % 60);
				}
			} else {
				thumbnailRect.gameObject.SetActive (false);
			}

			if (OVRInput.GetDown(OVRInput.Button.One, OVRInput.Controller.Active) || Input.GetKeyDown("space") || (OVRInput.Get(OVRInput.Button.PrimaryIndexTrigger, OVRInput.Controller.Active))) {
				Debug.Log ("OVR input button one");
				// Pause is invoked 0.5 s later and only while the canvas is hidden; the trigger is
				// read with Get, which is true on every frame it is held.
				if (!UIcanvas.activeSelf) {
					Invoke ("Pause", 0.5f);
				}
			}
			// Both values are long milliseconds, so the position is divided as a float.
			float progressRatio = ((float)mediaPlayer.Control.GetCurrentTimeMs () / mediaPlayer.Info.GetDurationMs ());

			// The bar is at least 20 wide and grows by progressRatio times the rect width minus
			// 40. With a 400-wide rect, a ratio of 1 gives 20 + 360 = 380.
			progressBar.sizeDelta = new Vector2(20f + progressRatio * (progressRect.rect.width - 40f), progressBar.sizeDelta.y);
			progressBar.anchoredPosition = new Vector2 (10f, 0);

			// Once nothing is under the gaze, the radial is hidden and both flags are cleared, so
			// the next UI hit starts it again.
			if (selectionRadialIsVisible) {
				if (vrEyeRayCaster.CurrentInteractible == null) {
					selectionRadial.Hide ();
					selectionRadialIsVisible = false;
					raycastHitSent = false;
				}
			}

		}

		public void OnTimelinePointerClick(BaseEventData pointerEventData) {
			Debug.Log ("Timeline pointer click");
			if (Time.time - uiShowedTime < uiShowDisactiveTimeout) {
				return;
			}
			Debug.Log ("Timeline pointer click impl");
			if (mediaPlayer != null && mediaPlayer.Control != null) {
				// Seeks to the second the thumbnail previewed on the last Update, then resumes
				// through Play, which also hides the canvas.
				mediaPlayer.Control.Seek (currentThumbSecond * 1000);
			}
			Play ();
		}

		void OnApplicationFocus(bool hasFocus) {
			Debug.Log ("ttt has focus = " + hasFocus);
		}

		void OnApplicationPause(bool pauseStatus) {
			Debug.Log ("ttt paused = " + pauseStatus);
		}

		private void ShowUserInterfaceCanvas(bool yes) {
			if(yes) {
				uiShowedTime = Time.time;
				UIcanvas.SetActive (true);
				// The canvas goes on a horizontal circle of radius originalCanvasDistance around
				// the world origin, in the camera's flattened look direction, turned to the
				// camera's yaw. A camera facing yaw 90 puts it at (d, 0, 0) rotated 90 degrees.
				UIcanvas.transform.position = originalCanvasDistance * Vector3.Normalize(Vector3.ProjectOnPlane(Camera.main.transform.forward, Vector3.up));
				UIcanvas.transform.eulerAngles = new Vector3 (0, Camera.main.transform.eulerAngles.y, 0);
			} else {
				UIcanvas.SetActive (false);
			}
		}
		/// <summary>
		/// Sets alpha1 at once, then lerps toward alpha2 each frame over duration seconds of
		/// Time.time. ShowVideo uses it to fade from black to clear over 1 s.
		/// </summary>
		public IEnumerator FadeScreen(float alpha1, float alpha2, float duration) {
			Color color = fadeMaterial.color;
			color.a = alpha1;
			fadeMaterial.color = color;
			fadeSphere.SetActive (true);
			float startTime = Time.time;
			while (Time.time < startTime + duration) {
				color.a = Mathf.Clamp01 (Mathf.Lerp (alpha1, alpha2, (Time.time - startTime) / duration));
				fadeMaterial.color = color;
				yield return null;
			}

			// The loop can stop just short of alpha2. When fading out, the sphere is deactivated
			// anyway, so no faint tint is left behind.
			if (alpha2 < alpha1) {
				fadeSphere.SetActive (false);
			}
		}

		public void OnTimeLineMove(BaseEventData data) {
			Debug.Log ("Data = " + data);
		}

	}
}
