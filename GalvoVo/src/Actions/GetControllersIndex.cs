/*
 * Collects the controllerIndex of up to two ControllerObjects in the scene. It writes them to
 * "FirstControllerIndex" and "SecondControllerIndex", and writes the total number found to
 * "Amount". A slot with no controller reports -1. When the scene holds no controllers, no socket
 * is written.
 */
using UnityEngine;

namespace GalvoVo.Actions
{
	/// <summary>
	/// Returns a list of the available controller's indexes
	/// </summary>
	public class GetControllersIndex : BasicAction 
	{
		const string FIRST_CONTROLLER = "FirstControllerIndex";
		const string SECOND_CONTROLLER = "SecondControllerIndex";

		const string NUMBER = "Amount";
	
		public override void DoAction (BasicCondition parentCondition)
		{
			base.DoAction(parentCondition);

			// -1 marks an empty slot: with one controller of index 3, the sockets receive "3",
			// "-1" and "1".
			int[] indexes = new int[] {-1,-1};

			string[] types = new string[] {"",""};

			ControllerObject[] controllers =  GameObject.FindObjectsOfType<ControllerObject>();
			
			if(controllers != null && controllers.Length > 0){
				for(int i=0; i<controllers.Length; i++){
					
					// The loop stops once both slots are filled, so a third controller is counted
					// in Amount but its index is not reported.
					if(i > indexes.Length-1){
						break;
					}

					indexes[i] = controllers[i].controllerIndex;
					types[i] = controllers[i].type;
				}

				parameters.SetSocketData(FIRST_CONTROLLER, indexes[0].ToString());
				parameters.SetSocketData(SECOND_CONTROLLER, indexes[1].ToString());
				parameters.SetSocketData(NUMBER, controllers.Length.ToString());
			}
			DoNext (mainEvent);
		}
		
	}
}
