/*
 * Finds the scene controller whose controllerIndex matches the rounded "ControllerIndex" socket
 * and reports the first object that controller is touching. The touched object's id goes to the
 * "Object" socket, and its GameObject is added to the parent condition's referenced objects. When
 * the controller touches nothing, the socket is set to an empty string. When no controller
 * matches, the socket is left unchanged. Flow always continues with DoNext on mainEvent.
 */
using UnityEngine;

namespace GalvoVo.Actions
{
	public class ControllerTouching : BasicAction 
	{
		const string OBJECT = "Object";
		const string CONTROLLER = "ControllerIndex";

		public override void DoAction (BasicCondition parentCondition)
		{
			base.DoAction(parentCondition);
			// Rounding picks the nearest index, so a socket value of "1.6" selects controller 2
			// and "0.4" selects controller 0.
			int controllerIndex = Mathf.RoundToInt(Expressions.StringToFloat(parameters.GetSocketData(CONTROLLER, null)));

			ControllerObject[] controllers =  GameObject.FindObjectsOfType<ControllerObject>();
			
			ControllerObject targetController = null;

			Console.Log("Looking for controller", this, LogLevel.Everything);

			if(controllers != null && controllers.Length > 0){
				// The scan stops at the first match, so if two controllers share an index, only
				// the one FindObjectsOfType returned first is used.
				for(int i = 0; i < controllers.Length; i++){
					if(controllers[i].controllerIndex == controllerIndex){
						targetController = controllers[i];
						break;
					}
				}
			}

			if(targetController != null){
				Console.Log("found controller " + targetController.gameObject.name, this, LogLevel.Everything);

				BasicObject touchingObject = GetCurrentlyTouchingObject(targetController);
	
				if(touchingObject != null){
					Console.Log("controller is touching an object " + touchingObject.gameObject.name, this, LogLevel.Everything);
					
					LogicUtilities.AddReferencedObject(parentCondition, touchingObject.gameObject);
					parameters.SetSocketData(OBJECT, touchingObject.objectId, parentCondition);

				} else {
					Console.Log("controller touches nothing", this, LogLevel.Everything);
					// The empty value is written with a null condition, unlike the found case,
					// which passes parentCondition.
					parameters.SetSocketData(OBJECT, string.Empty, null);
				}
			} else {
				Console.Log("could not find controller with index " + controllerIndex, this, LogLevel.Everything);
			}

			DoNext (mainEvent);
		}

		/// <summary>
		/// Returns entry 0 of currentlyTouchingObjects, or null for a null or empty list. When
		/// entry 0 is null, it asks the controller to strip nulls and calls itself again on the
		/// cleaned list. The recursion ends only because that cleanup removes the leading null.
		/// </summary>
		public BasicObject GetCurrentlyTouchingObject(ControllerObject controller){
			if(controller.currentlyTouchingObjects != null && controller.currentlyTouchingObjects.Count > 0){
				if(controller.currentlyTouchingObjects[0] != null){
					return controller.currentlyTouchingObjects[0];
				} else {
					controller.CleanCurrentlyTouchingObjectsNulls();
					return GetCurrentlyTouchingObject(controller);
				}
			} else {
				return null;
			}
		}
	}
}
