/*
 * Shows or hides a controller's graphics. It finds the controller whose index matches the rounded
 * "ControllerIndex" socket and passes the parsed "Visible" flag to its SetGraphicsVisibility. If
 * no controller matches, only a log line records it. Flow continues with DoNext on mainEvent
 * either way.
 */
using UnityEngine;

namespace GalvoVo.Actions
{
	public class SetControllerGraphicsVisibility : BasicAction 
	{
		const string CONTROLLER = "ControllerIndex";
		const string VISIBLE = "Visible";

		public override void DoAction (BasicCondition parentCondition)
		{
			base.DoAction(parentCondition);
			int controllerIndex = Mathf.RoundToInt(Expressions.StringToFloat(parameters.GetSocketData(CONTROLLER, null)));

			// The flag is parsed before the controller search, so it is read even when no
			// controller is found.
			bool visible = Expressions.StringToBool(parameters.GetSocketData(VISIBLE, null));

			ControllerObject[] controllers =  GameObject.FindObjectsOfType<ControllerObject>();
			
			ControllerObject targetController = null;

			Console.Log("Looking for controller", this, LogLevel.Everything);

			if(controllers != null && controllers.Length > 0){
				for(int i = 0; i < controllers.Length; i++){
					// The first controller with a matching index is the only one changed, even if
					// others share that index.
					if(controllers[i].controllerIndex == controllerIndex){
						targetController = controllers[i];
						break;
					}
				}
			}

			if(targetController != null){
				// The flag and the object name are joined without a separator, so the log reads
				// like "setting controller visibility TrueRightHand".
				Console.Log("setting controller visibility " + visible + targetController.gameObject.name, this, LogLevel.Everything);

				targetController.SetGraphicsVisibility(visible);
				
			} else {
				Console.Log("could not find controller with index " + controllerIndex, this, LogLevel.Everything);
			}

			DoNext (mainEvent);
		}
		
	}
}
