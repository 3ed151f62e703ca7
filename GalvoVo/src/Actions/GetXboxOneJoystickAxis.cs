/*
 * Finds the controller matching the rounded "ControllerIndex" socket and asks it for the 2D axis
 * named by the "JoystickName" socket. It writes the x and y components to the "X" and "Y" sockets
 * as text with one decimal. If no controller matches, neither socket is written. Flow continues
 * with DoNext on mainEvent.
 */
using UnityEngine;

namespace GalvoVo.Actions
{
	public class GetXboxOneJoystickAxis : BasicAction 
	{
		const string CONTROLLER = "ControllerIndex";
		const string BUTTON = "JoystickName";

		const string X = "X";
		const string Y = "Y";

		public override void DoAction (BasicCondition parentCondition)
		{
			base.DoAction(parentCondition);

			int controllerIndex = Mathf.RoundToInt(Expressions.StringToFloat(parameters.GetSocketData(CONTROLLER, null)));

			// The name is passed through unchanged; how it maps to an axis is decided inside
			// GetControllerJoystickAxis.
			string buttonName = parameters.GetSocketData(BUTTON, null);
			
			ControllerObject[] controllers =  GameObject.FindObjectsOfType<ControllerObject>();
			
			ControllerObject targetController = null;

			Console.Log("Looking for controller", this, LogLevel.Everything);

			if(controllers != null && controllers.Length > 0){
				for(int i = 0; i < controllers.Length; i++){
					if(controllers[i].controllerIndex == controllerIndex){
						targetController = controllers[i];
						break;
					}
				}
			}

			if(targetController != null){
				Console.Log("found controller " + targetController.gameObject.name, this, LogLevel.Everything);

				Vector2 trigger = targetController.GetControllerJoystickAxis(buttonName);

				// "F1" keeps one decimal, so 0.76 is stored as "0.8". The decimal separator
				// follows the current culture.
				parameters.SetSocketData(X, trigger.x.ToString("F1"));
				parameters.SetSocketData(Y, trigger.y.ToString("F1"));
			} else {
				Console.Log("could not find controller with index " + controllerIndex, this, LogLevel.Everything);
			}

			DoNext (mainEvent);
		}
		
	}
}
