// Stand-in for TextMesh Pro, written for this project from what it calls; not that library's code.
using UnityEngine;

namespace TMPro {
	public class TextMeshProUGUI : Component {
		public string text = "";
	}
}
