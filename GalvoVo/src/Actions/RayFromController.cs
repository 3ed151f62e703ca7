/*
 * Casts a ray from a chosen controller and reports the nearest scene object it hits. The
 * controller is found by the rounded "ControllerIndex" socket. The range comes from "Distance",
 * defaulting to 200 when that socket does not exist, and the start is shifted by the "Offset"
 * vector. On a hit, the object's id goes to "Object", the hit point goes to "Point", and the
 * object is added to the parent condition's references. On a miss, "Object" is emptied and "Point"
 * is set to Vector3.zero. With no matching controller, no socket is written.
 */
using UnityEngine;

namespace GalvoVo.Actions
{
	public class RayFromController : BasicAction
	{
		const string OBJECT = "Object";
		const string OFFSET = "Offset";
		const string DISTANCE = "Distance";
		const string CONTROLLER = "ControllerIndex";
		
		const string POINT = "Point";

		public override void DoAction (BasicCondition parentCondition)
		{
			base.DoAction(parentCondition);
			int controllerIndex = Mathf.RoundToInt(Expressions.StringToFloat(parameters.GetSocketData(CONTROLLER, null)));

			float distance = Expressions.StringToFloat(parameters.GetSocketData(DISTANCE, null));

			// Only a missing socket triggers the 200 fallback. A socket that exists keeps whatever
			// StringToFloat parsed from it.
			if(parameters.FindSocketByName(DISTANCE) == null){
				distance = 200;
			}

			Vector3 offset = Expressions.StringToVector3(parameters.GetSocketData(OFFSET, null));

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

				RaycastHit[] hits = targetController.RayFromController(distance, offset);
				// Sorts nearest first, so hits at distances 5.2 and 1.8 become [1.8, 5.2] before
				// objects are extracted. The choice of object 0 relies on this ordering.
				System.Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));

				BasicObject[] foundObjects = targetController.GetObjectsFromRaycastHits(hits);

				if(foundObjects != null && foundObjects.Length > 0){
					BasicObject target = foundObjects[0];

					Console.Log("controller raycast hit an object " + target.gameObject.name, this, LogLevel.Everything);

					LogicUtilities.AddReferencedObject(parentCondition, target.gameObject);
					parameters.SetSocketData(OBJECT, target.objectId, parentCondition);
					// Array.Find scans the sorted hits, so it picks the nearest hit whose collider
					// belongs to the target. "F4" keeps four decimals, so a point of 1.23456 is
					// written as 1.2346.
					parameters.SetSocketData(POINT, System.Array.Find(hits, h => SceneUtilities.CheckForBasicObject(h.collider.gameObject) == target).point.ToString("F4"));
				} else {
					Console.Log("controller hit nothing", this, LogLevel.Everything);
					parameters.SetSocketData(OBJECT, string.Empty);
					// The miss case writes a zero vector rather than leaving the previous point in
					// place.
					parameters.SetSocketData(POINT, Vector3.zero.ToString());
				}
			} else {
				Console.Log("could not find controller with index " + controllerIndex, this, LogLevel.Everything);
			}

			DoNext (mainEvent);
		}
	}
}
