/*
 * Compares OptionA and OptionB without regard to letter case and writes "True" or "False" to
 * Result.
 */
using System;
using UnityEngine;

namespace GalvoVo.Actions
{
	public class CompareOptions : BasicAction 
	{
		private const string A = "OptionA";
        private const string B = "OptionB";
        private const string RESULT = "Result";

		public override void DoAction (BasicCondition parentCondition)
		{
			base.DoAction (parentCondition);
			// The selector starts at "n" and becomes "y" only on a match; for example "Red"
			// against "red" gives "y" and Result "True".
			chosenSelector = "n";   

			string optionA = parameters.GetSocketData(A);
			string optionB = parameters.GetSocketData(B);
			bool result = false;

			if(optionA.ToLower() == optionB.ToLower())
			{
				chosenSelector = "y";
				result = true;
			}
			else
			{
				result = false;
			}

			parameters.SetSocketData(RESULT, result.ToString());
			DoNext (mainEvent);
		}
	}
}
