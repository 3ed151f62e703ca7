/*
 * Finds the controller matching the rounded "ControllerIndex" socket and writes its world-space
 * position, as text, to the "Position" socket under parentCondition. With no matching controller,
 * the socket keeps its previous value. Either way, flow continues with DoNext on mainEvent.
 */
using UnityEngine;

namespace GalvoVo.Actions
{
	public class GetControllerPosition : BasicAction 
	{
		const string VECTOR = "Position";
		const string CONTROLLER = "ControllerIndex";

		public override void DoAction (BasicCondition parentCondition)
		{
			base.DoAction(parentCondition);
			int controllerIndex = Mathf.RoundToInt(Expressions.StringToFloat(parameters.GetSocketData(CONTROLLER, null)));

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

				// Vector3.ToString uses Unity's default format, which shortens each component to a
				// few decimals, so the stored text is less precise than the transform.
				parameters.SetSocketData(VECTOR, targetController.transform.position.ToString(), parentCondition);

			} else {
				Console.Log("could not find controller with index " + controllerIndex, this, LogLevel.Everything);
			}

			DoNext (mainEvent);
		}
		
	}
}
