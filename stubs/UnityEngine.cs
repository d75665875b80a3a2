// Stand-in for the Unity engine (UnityEngine and the namespaces below it), written for this project
// from what its code calls; not Unity's code. No rendering and no transform hierarchy of positions:
// objects, the player loop, time, gaze raycasts against boxes, and the platform calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine {
	public class Object {
		public string name;

		public static T FindObjectOfType<T> () where T : Object {
			return Loop.objects.Where (g => g.activeInHierarchy).SelectMany (g => g.components).OfType<T> ().FirstOrDefault ();
		}
	}

	public class GameObject : Object {
		internal List<Component> components = new List<Component> ();
		public Transform transform;
		public int layer;
		public bool activeSelf { get; private set; } = true;

		public GameObject (string name) {
			this.name = name;
			Loop.objects.Add (this);
			AddComponent<Transform> ();
		}

		public bool activeInHierarchy {
			get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive (bool value) {
			activeSelf = value;
		}

		/// <summary>
		/// Unity calls Awake and OnEnable of a MonoBehaviour added to an active object inside
		/// AddComponent; here they wait for the next Loop.Frame.
		/// </summary>
		public T AddComponent<T> () where T : Component {
			return (T)AddComponent (typeof (T));
		}

		public Component AddComponent (Type type) {
			Component component = (Component)Activator.CreateInstance (type);
			component.gameObject = this;
			if (component is Transform t) {
				components.Remove (transform);
				transform = t;
			}
			components.Add (component);
			return component;
		}

		public T GetComponent<T> () {
			return components.OfType<T> ().FirstOrDefault ();
		}
	}

	public class Component : Object {
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }

		public T GetComponent<T> () {
			return gameObject.GetComponent<T> ();
		}

		/// <summary>
		/// Unity logs an error when no component has the method; here that case passes silently.
		/// </summary>
		public void SendMessage (string methodName) {
			foreach (Component c in gameObject.components.ToList ()) {
				Loop.Call (c, methodName);
			}
		}
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool awake, started;

		/// <summary>
		/// Unity stops an object's coroutines when it is deactivated; here a routine keeps
		/// resuming. Any yielded value other than WaitForSeconds, WaitForEndOfFrame included, waits
		/// for the next frame.
		/// </summary>
		public void StartCoroutine (IEnumerator routine) {
			Loop.Step (routine);
		}

		public void Invoke (string methodName, float time) {
			Loop.waits.Add ((Time.time + time, Loop.frame, () => Loop.Call (this, methodName)));
		}
	}

	// The player loop: the host calls Frame (or Run) as Unity's engine would.
	public static class Loop {
		internal static List<GameObject> objects = new List<GameObject> ();
		internal static List<(float due, int frame, Action resume)> waits = new List<(float, int, Action)> ();
		internal static int frame;

		public static void Frame (float deltaTime) {
			frame++;
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			Time.realtimeSinceStartup += deltaTime;
			List<MonoBehaviour> behaviours = objects.Where (g => g.activeInHierarchy).SelectMany (g => g.components).OfType<MonoBehaviour> ().ToList ();
			foreach (MonoBehaviour b in behaviours.Where (b => !b.awake)) {
				b.awake = true;
				Call (b, "Awake");
				Call (b, "OnEnable");
			}
			foreach (MonoBehaviour b in behaviours.Where (b => !b.started)) {
				b.started = true;
				Call (b, "Start");
			}
			foreach (MonoBehaviour b in behaviours.Where (b => b.enabled && b.gameObject.activeInHierarchy)) {
				Call (b, "Update");
			}
			foreach (var w in waits.Where (w => w.frame < frame && w.due <= Time.time).ToList ()) {
				waits.Remove (w);
				w.resume ();
			}
		}

		public static void Run (float seconds) {
			for (int i = 0; i < Math.Round (seconds * 72); i++) {
				Frame (1f / 72);
			}
		}

		public static void Reset () {
			objects.Clear ();
			waits.Clear ();
			Input.pressed.Clear ();
			frame = 0;
			Time.time = Time.realtimeSinceStartup = Time.deltaTime = 0;
			SceneManagement.SceneManager.loadedScene = null;
		}

		internal static void Call (object target, string methodName) {
			MethodInfo method = target.GetType ().GetMethod (methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
			try {
				method?.Invoke (target, null);
			} catch (TargetInvocationException e) {
				Debug.LogException (e.InnerException);
			}
		}

		internal static void Step (IEnumerator routine) {
			try {
				if (!routine.MoveNext ()) {
					return;
				}
			} catch (Exception e) {
				Debug.LogException (e);
				return;
			}
			float delay = routine.Current is WaitForSeconds w ? w.seconds : 0;
			waits.Add ((Time.time + delay, frame, () => Step (routine)));
		}
	}

	public class Transform : Component {
		public Transform parent;
		public Vector3 position;
		public Vector3 localScale = new Vector3 (1, 1, 1);
		public Vector3 eulerAngles;

		/// <summary>
		/// localPosition is the same field as position here, and setting parent moves nothing; in
		/// Unity localPosition is relative to the parent.
		/// </summary>
		public Vector3 localPosition {
			get { return position; }
			set { position = value; }
		}

		public Vector3 forward {
			get {
				float pitch = eulerAngles.x * MathF.PI / 180, yaw = eulerAngles.y * MathF.PI / 180;
				return new Vector3 (MathF.Sin (yaw) * MathF.Cos (pitch), -MathF.Sin (pitch), MathF.Cos (yaw) * MathF.Cos (pitch));
			}
		}

		/// <summary>
		/// Unlike Unity, rotation and parents are ignored: a point (0.25, 0, 3) on an object at (0,
		/// 0, 3) with scale 0.001 gives x = 250.
		/// </summary>
		public Vector3 InverseTransformPoint (Vector3 p) {
			return new Vector3 ((p.x - position.x) / localScale.x, (p.y - position.y) / localScale.y, (p.z - position.z) / localScale.z);
		}
	}

	public class RectTransform : Transform {
		public Vector2 sizeDelta;
		public Vector2 anchoredPosition;
		/// <summary>
		/// Only the width is filled, from sizeDelta alone; in Unity rect also depends on the
		/// anchors.
		/// </summary>
		public Rect rect { get { return new Rect { width = sizeDelta.x }; } }
	}

	public struct Rect {
		public float width;
	}

	public struct Vector2 {
		public float x, y;

		public Vector2 (float x, float y) {
			this.x = x;
			this.y = y;
		}

		public static implicit operator Vector2 (Vector3 v) {
			return new Vector2 (v.x, v.y);
		}
	}

	public struct Vector3 {
		public float x, y, z;
		public static Vector3 up { get { return new Vector3 (0, 1, 0); } }

		public Vector3 (float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 operator * (float d, Vector3 v) {
			return new Vector3 (d * v.x, d * v.y, d * v.z);
		}

		public static Vector3 Normalize (Vector3 v) {
			float length = MathF.Sqrt (v.x * v.x + v.y * v.y + v.z * v.z);
			return length > 1e-5f ? (1 / length) * v : new Vector3 ();
		}

		public static Vector3 ProjectOnPlane (Vector3 v, Vector3 normal) {
			float d = (v.x * normal.x + v.y * normal.y + v.z * normal.z) / (normal.x * normal.x + normal.y * normal.y + normal.z * normal.z);
			return new Vector3 (v.x - d * normal.x, v.y - d * normal.y, v.z - d * normal.z);
		}
	}

	public struct Color {
		public float a;
		public static Color black { get { return new Color { a = 1 }; } }
	}

	public static class Mathf {
		public static float Clamp01 (float value) {
			return Math.Clamp (value, 0, 1);
		}

		public static float Lerp (float a, float b, float t) {
			return a + (b - a) * Clamp01 (t);
		}
	}

	public class Texture2D : Object { }

	public class Sprite : Object { }

	public class Material : Object {
		public Color color;
		public Texture2D mainTexture;
	}

	public class Renderer : Component {
		public Material material = new Material ();
	}

	public class CanvasGroup : Component {
		public float alpha = 1;
	}

	public class Camera : Behaviour {
		/// <summary>
		/// Unity returns the first enabled camera tagged MainCamera; here it is any camera on an
		/// active object.
		/// </summary>
		public static Camera main { get { return FindObjectOfType<Camera> (); } }
	}

	public class BoxCollider : Component {
		public Vector3 size = new Vector3 (1, 1, 1);
	}

	public struct Ray {
		public Vector3 origin, direction;

		public Ray (Vector3 origin, Vector3 direction) {
			this.origin = origin;
			this.direction = direction;
		}
	}

	public struct RaycastHit {
		public Vector3 point;
		public BoxCollider collider;
		public Transform transform { get { return collider.transform; } }
	}

	public static class Physics {
		// The nearest box, active in hierarchy, that the ray enters; boxes are axis-aligned, centred on
		// their transform.
		public static bool Raycast (Ray ray, out RaycastHit hitInfo) {
			hitInfo = new RaycastHit ();
			float nearest = float.MaxValue;
			foreach (BoxCollider box in Loop.objects.Where (g => g.activeInHierarchy).SelectMany (g => g.components).OfType<BoxCollider> ()) {
				Transform t = box.transform;
				float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
				float[] c = { t.position.x, t.position.y, t.position.z };
				float[] h = { box.size.x * t.localScale.x / 2, box.size.y * t.localScale.y / 2, box.size.z * t.localScale.z / 2 };
				// Unlike Unity, no layer mask applies, and a ray starting inside a box hits it at
				// its origin, because enter starts at 0.
				float enter = 0, exit = float.MaxValue;
				for (int i = 0; i < 3; i++) {
					float t1 = (c[i] - h[i] - o[i]) / d[i], t2 = (c[i] + h[i] - o[i]) / d[i];
					enter = Math.Max (enter, Math.Min (t1, t2));
					exit = Math.Min (exit, Math.Max (t1, t2));
				}
				if (enter <= exit && enter < nearest) {
					nearest = enter;
					hitInfo.collider = box;
					hitInfo.point = new Vector3 (o[0] + d[0] * enter, o[1] + d[1] * enter, o[2] + d[2] * enter);
				}
			}
			return hitInfo.collider != null;
		}
	}

	public static class Time {
		public static float time, realtimeSinceStartup, deltaTime;
	}

	public static class Debug {
		public static void Log (object message) {
			Console.WriteLine (message);
		}

		public static void LogWarning (object message) {
			Console.WriteLine ("Warning: " + message);
		}

		public static void LogError (object message) {
			Console.WriteLine ("Error: " + message);
		}

		public static void LogException (Exception exception) {
			Console.WriteLine ("Exception: " + exception);
		}
	}

	public enum SystemLanguage { Chinese, English, French, German, Italian, Japanese, Korean, Portuguese, Spanish, Unknown }

	public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

	public static class Application {
		public static NetworkReachability internetReachability = NetworkInterface.GetIsNetworkAvailable () ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
		public static string persistentDataPath = Directory.GetCurrentDirectory ();

		public static SystemLanguage systemLanguage {
			get {
				string language = new CultureInfo (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName).EnglishName;
				return Enum.TryParse (language, out SystemLanguage l) ? l : SystemLanguage.Unknown;
			}
		}

		public static void Quit () {
			Environment.Exit (0);
		}
	}

	public enum ScreenOrientation { Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight }

	public static class Screen {
		public static int sleepTimeout;
		public static bool autorotateToLandscapeLeft, autorotateToLandscapeRight, autorotateToPortrait, autorotateToPortraitUpsideDown;
		public static ScreenOrientation orientation;
	}

	public static class SleepTimeout {
		public const int NeverSleep = -1;
	}

	public static class Input {
		public static bool backButtonLeavesApp;
		internal static Dictionary<string, int> pressed = new Dictionary<string, int> ();

		// The host's key press: down in the next frame.
		public static void Press (string key) {
			pressed[key] = Loop.frame + 1;
		}

		public static bool GetKeyDown (string key) {
			return pressed.TryGetValue (key, out int frame) && frame == Loop.frame;
		}
	}

	public static class PlayerPrefs {
		static Dictionary<string, string> values = new Dictionary<string, string> ();

		public static void SetInt (string key, int value) {
			values[key] = value.ToString ();
		}

		public static void SetString (string key, string value) {
			values[key] = value;
		}

		public static void Save () {
			File.WriteAllLines (Path.Combine (Application.persistentDataPath, "PlayerPrefs.txt"), values.Select (v => v.Key + "=" + v.Value));
		}
	}

	public static class Resources {
		// The art is missing: a blank placeholder named after the path.
		public static Object Load (string path, Type systemTypeInstance) {
			// Unity gives null for a path with no asset; here a Sprite comes back whatever type is
			// asked for.
			return new Sprite { name = path };
		}
	}

	public class WaitForSeconds {
		public float seconds;

		public WaitForSeconds (float seconds) {
			this.seconds = seconds;
		}
	}

	public class WaitForEndOfFrame { }

	public class UnityException : Exception { }
}

namespace UnityEngine.Events {
	public delegate void UnityAction ();
	public delegate void UnityAction<T0, T1, T2> (T0 arg0, T1 arg1, T2 arg2);

	public class UnityEvent {
		UnityAction calls;

		public void AddListener (UnityAction call) {
			calls += call;
		}

		public void Invoke () {
			calls?.Invoke ();
		}
	}

	public class UnityEvent<T0, T1, T2> {
		UnityAction<T0, T1, T2> calls;

		public void AddListener (UnityAction<T0, T1, T2> call) {
			calls += call;
		}

		public void RemoveListener (UnityAction<T0, T1, T2> call) {
			calls -= call;
		}

		public void RemoveAllListeners () {
			calls = null;
		}

		public void Invoke (T0 arg0, T1 arg1, T2 arg2) {
			calls?.Invoke (arg0, arg1, arg2);
		}
	}
}

namespace UnityEngine.UI {
	public class Slider : Component {
		public float value, maxValue;
	}

	public class Image : Component {
		public Sprite sprite;
	}

	public class Button : Component, IPointerClickHandler {
		public Events.UnityEvent onClick = new Events.UnityEvent ();

		/// <summary>
		/// Unity's Button fires only while active and interactable, and only for the left button;
		/// this one fires on every call.
		/// </summary>
		public void OnPointerClick (PointerEventData eventData) {
			onClick.Invoke ();
		}
	}
}

namespace UnityEngine.EventSystems {
	public class EventSystem : Component {
		public static EventSystem current { get { return FindObjectOfType<EventSystem> (); } }
		public GameObject currentSelectedGameObject { get; private set; }

		public void SetSelectedGameObject (GameObject selected) {
			currentSelectedGameObject = selected;
		}
	}

	public class BaseEventData {
		public BaseEventData (EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData {
		public Vector2 position;

		public PointerEventData (EventSystem eventSystem) : base (eventSystem) { }
	}

	public interface IPointerDownHandler {
		void OnPointerDown (PointerEventData eventData);
	}

	public interface IPointerClickHandler {
		void OnPointerClick (PointerEventData eventData);
	}

	public interface IDeselectHandler {
		void OnDeselect (BaseEventData eventData);
	}

	public static class ExecuteEvents {
		public delegate void EventFunction<T> (T handler, BaseEventData eventData);

		public static EventFunction<IPointerDownHandler> pointerDownHandler = (h, d) => h.OnPointerDown ((PointerEventData)d);
		public static EventFunction<IPointerClickHandler> pointerClickHandler = (h, d) => h.OnPointerClick ((PointerEventData)d);
		public static EventFunction<IDeselectHandler> deselectHandler = (h, d) => h.OnDeselect (d);

		// The first object from root up its parents with a handler of that type gets the call.
		public static GameObject ExecuteHierarchy<T> (GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) {
			// Unity's Execute calls every enabled handler on the object; this calls only the
			// first.
			for (Transform t = root?.transform; t != null; t = t.parent) {
				T handler = t.gameObject.GetComponent<T> ();
				if (handler != null) {
					callbackFunction (handler, eventData);
					return t.gameObject;
				}
			}
			return null;
		}
	}
}

namespace UnityEngine.SceneManagement {
	// No scene files here: loading a scene logs it and keeps its name.
	public static class SceneManager {
		public static string loadedScene;

		public static void LoadScene (string sceneName) {
			Debug.Log ("Load scene " + sceneName);
			loadedScene = sceneName;
		}
	}
}

namespace UnityEngine.XR {
	public static class XRSettings {
		public static float eyeTextureResolutionScale;
	}
}
