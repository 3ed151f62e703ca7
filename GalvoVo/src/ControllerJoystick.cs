/*
 * Plain record pairing a named joystick with its controller index and latest two-axis reading.
 */
using UnityEngine;

namespace GalvoVo {
public class ControllerJoystick {
	
	public int controllerIndex;
	public string joystickName;
	public Vector2 axis;
	
	public ControllerJoystick(int index, string name, Vector2 data) {
		controllerIndex = index;
		joystickName = name;
		axis = data;
	}
}
}// GalvoVo
