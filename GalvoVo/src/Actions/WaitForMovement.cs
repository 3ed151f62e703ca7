/*
 * Logs a warning that the node is no longer supported and calls DoNext with the parent condition
 * rather than mainEvent, so it never waits at all.
 */
using UnityEngine;

namespace GalvoVo.Actions
{
	public class WaitForMovement : BasicAction
	{
		/*const*/

		#region inputs		

		#endregion

		#region outputs

		#endregion

		/*constructors*/

		/*properties*/

		#region outputs

		#endregion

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
