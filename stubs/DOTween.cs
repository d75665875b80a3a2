// Stand-in for DOTween (Demigiant), written for this project from what it calls; not that
// library's code. A tween is a MonoBehaviour of its own that the Loop updates each frame.
using System;
using UnityEngine;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening.Plugins.Options {
	public struct FloatOptions { }
}

namespace DG.Tweening.Core {
	public class TweenerCore<T1, T2, TPlugOptions> : MonoBehaviour {
		internal Action<float> setter;
		internal float startValue, endValue, duration, elapsed;
		Action onComplete;

		public TweenerCore<T1, T2, TPlugOptions> OnComplete (Action action) {
			onComplete = action;
			return this;
		}

		// Moves the value linearly from where it was, then calls OnComplete once.
		void Update () {
			elapsed += Time.deltaTime;
			setter (Mathf.Lerp (startValue, endValue, elapsed / duration));
			if (elapsed >= duration) {
				gameObject.SetActive (false);
				onComplete?.Invoke ();
			}
		}
	}
}

namespace DG.Tweening {
	public static class DOTween {
		public static TweenerCore<float, float, FloatOptions> To (Func<float> getter, Action<float> setter, float endValue, float duration) {
			TweenerCore<float, float, FloatOptions> tween = new GameObject ("[DOTween]").AddComponent<TweenerCore<float, float, FloatOptions>> ();
			tween.setter = setter;
			tween.startValue = getter ();
			tween.endValue = endValue;
			tween.duration = duration;
			return tween;
		}
	}
}
