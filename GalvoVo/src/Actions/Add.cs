/*
 * Sum node. It parses sockets "A" and "B" as floats, writes A + B to "Result" as text, then
 * continues along mainEvent.
 */
using UnityEngine;

namespace GalvoVo.Actions
{
	public class Add : BasicAction
	{
		#region inputs
        private const string NUMBER_A = "A";
        private const string NUMBER_B = "B";
		#endregion

		#region outputs
        private const string SET = "Result";
		#endregion


		/// <summary>
		/// These fields persist between runs, so an empty input reuses the last parsed value for
		/// that operand, starting at 0. For example, A="2" and B="" on the first run gives 2.
		/// </summary>
		private float _a;
		private float _b;

		public override void DoAction( BasicCondition parentCondition )
		{
            base.DoAction( parentCondition ); 

			string temp = string.Empty;

			temp = parameters.GetSocketData(NUMBER_A);
			if(!string.IsNullOrEmpty(temp))
			{
				_a = Expressions.StringToFloat(temp);
			}

			temp = parameters.GetSocketData(NUMBER_B);
			if(!string.IsNullOrEmpty(temp))
			{
				_b = Expressions.StringToFloat(temp);
			}

			float result = _a + _b;

			parameters.SetSocketData(SET, result.ToString());

			DoNext(mainEvent);
		}
	}

}
