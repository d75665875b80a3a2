// Stand-in for Unity's VR Standard Assets (VRStandardAssets.Utils), written for this project from
// what it calls; not that package's code. Gaze along the main camera, and a two-second radial.
using System;
using System.Collections;
using UnityEngine;

namespace VRStandardAssets.Utils {
	// Marks what gaze can select.
	public class VRInteractiveItem : Component { }

	public class VREyeRaycaster : MonoBehaviour {
		public event Action<RaycastHit> OnRaycasthit;
		public VRInteractiveItem CurrentInteractible { get; private set; }

		void Update () {
			Transform eye = Camera.main.transform;
			CurrentInteractible = null;
			if (Physics.Raycast (new Ray (eye.position, eye.forward), out RaycastHit hit)) {
				CurrentInteractible = hit.collider.GetComponent<VRInteractiveItem> ();
				OnRaycasthit?.Invoke (hit);
			}
		}
	}

	// Shown while its object is active; fires OnSelectionComplete when filled for 2 s while shown.
	public class SelectionRadial : MonoBehaviour {
		public event Action OnSelectionComplete;

		public void Show () {
			gameObject.SetActive (true);
		}

		public void Hide () {
			gameObject.SetActive (false);
		}

		void HandleDown () {
			StartCoroutine (Fill ());
		}

		IEnumerator Fill () {
			float start = Time.time;
			while (Time.time - start < 2f) {
				yield return null;
				if (!gameObject.activeSelf) {
					yield break;
				}
			}
			OnSelectionComplete?.Invoke ();
		}
	}
}
