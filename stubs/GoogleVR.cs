// Stand-in for Google VR's raycasters, written for this project from what it calls; not that
// library's code. No headset here: they are only switched on or off.
using UnityEngine;

public class GvrPointerGraphicRaycaster : Behaviour { }

public class GvrPointerPhysicsRaycaster : Behaviour { }
