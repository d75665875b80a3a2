// Stand-in for the Oculus Platform SDK's licence server, written for this project from what it
// calls; not that SDK's code. It always refuses: every entitlement check answers with an error.
using System;

namespace Oculus.Platform {
	public static class Core {
		public static void AsyncInitialize (string appId) { }
	}

	public static class Entitlements {
		public static Request IsUserEntitledToApplication () {
			return new Request ();
		}
	}

	public class Request {
		public void OnComplete (Action<Message> callback) {
			callback (new Message ());
		}
	}

	public class Message {
		public bool IsError { get { return true; } }
	}
}
