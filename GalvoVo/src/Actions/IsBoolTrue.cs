/*
 * Branch node. It parses "Source" as a boolean and sets chosenSelector to "y" when true or "n"
 * when false, then continues along mainEvent. It writes no output socket.
 */
using UnityEngine;

namespace GalvoVo.Actions
{
	public class IsBoolTrue : BasicAction
	{
		
		/*const*/

		#region inputs
		private const string SOURCE = "Source";
		#endregion

		#region outputs
		#endregion

		/*constructors*/

		/*properties*/

		/*public methods*/
		
		public override void DoAction( BasicCondition parentCondition )
		{
            base.DoAction( parentCondition ); 

			bool _source = Expressions.StringToBool(parameters.GetSocketData(SOURCE));

			// The log shows both the parsed value and the raw socket text.
			Console.Log("Checking if bool is true " + _source.ToString() + " " + parameters.GetSocketData(SOURCE), this, LogLevel.Everything);
			
			if(_source)
				chosenSelector = "y";
			else
				chosenSelector = "n";

			DoNext(mainEvent);
		}

		/*private methods*/
	}
}
