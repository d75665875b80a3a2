// Stand-in for UniAndroidPermission, written for this project from what it calls; not that
// library's code. No Android here and storage is writable, so every request is allowed.
using System;

public enum AndroidPermission { WRITE_EXTERNAL_STORAGE }

public static class UniAndroidPermission {
	public static void RequestPermission (AndroidPermission permission, Action onAllow, Action onDeny, Action onDenyAndNeverAskAgain) {
		onAllow ();
	}
}
