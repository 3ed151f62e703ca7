/*
 * Camera object whose Reset is overridden to do nothing, skipping the base reset.
 */
using UnityEngine;

namespace GalvoVo {
public class TestCamera : CameraObject {

	public override void Reset () {}
}
}// GalvoVo
