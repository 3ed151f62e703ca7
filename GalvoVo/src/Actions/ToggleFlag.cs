/*
 * Negation node. It parses "Source" as a boolean and writes the opposite to "Output" as text, so a
 * Source parsed as true writes "False". Control then continues along mainEvent.
 */
using UnityEngine;

namespace GalvoVo.Actions
{
	public class ToggleFlag : BasicAction
	{
		
		/*const*/

		#region inputs
		private const string SOURCE = "Source";
		#endregion

		#region outputs
		private const string OUTPUT = "Output";
		#endregion

		/*constructors*/

		/*properties*/

		/*public methods*/
		
		public override void DoAction( BasicCondition parentCondition )
		{
            base.DoAction( parentCondition ); 

			bool _source = Expressions.StringToBool(parameters.GetSocketData(SOURCE));

			_source = !_source;

			parameters.SetSocketData(OUTPUT, _source.ToString());
			
			DoNext(mainEvent);
		}

		/*private methods*/
	}
}
