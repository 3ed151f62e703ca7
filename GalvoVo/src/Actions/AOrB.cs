/*
 * Logical OR node. It reads sockets "a" and "b" as booleans through Expressions.StringToBool,
 * writes their disjunction to "Result" as the text of bool.ToString(), then continues along
 * mainEvent.
 */
using UnityEngine;

namespace GalvoVo.Actions
{
	public class AOrB : BasicAction
	{
		
		/*const*/


		#region inputs
		private const string A = "a";
		private const string B = "b";
		#endregion

		#region outputs
		private const string RESULT = "Result";
		#endregion

		/*constructors*/

		/*properties*/

		/*public methods*/
		
		public override void DoAction( BasicCondition parentCondition )
		{
			base.DoAction( parentCondition ); 

			bool _a = Expressions.StringToBool(parameters.GetSocketData(A));
			bool _b = Expressions.StringToBool(parameters.GetSocketData(B));

			bool result = false;

			// Either input being true sets result. Only false/false leaves it false.
			if(_a || _b)
				result = true;

			parameters.SetSocketData(RESULT, result.ToString() );

			DoNext(mainEvent);
		}

		/*private methods*/
	}
}
