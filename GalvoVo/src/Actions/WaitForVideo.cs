/*
 * Logs a warning that the node is no longer supported and calls DoNext with the parent condition
 * rather than mainEvent, without waiting.
 */
using UnityEngine;

namespace GalvoVo.Actions
{
	public class WaitForVideo : BasicAction
	{
		
		/*const*/

		#region inputs		

		#endregion

		#region outputs

		#endregion

		/*constructors*/

		/*properties*/

		/*public methods*/
		
		public override void DoAction( BasicCondition parentCondition )
		{
            base.DoAction( parentCondition ); 

            Console.LogWarning("Node is no longer supported.", this);

            DoNext(parentCondition);
		}

		/*private methods*/
	}
}
