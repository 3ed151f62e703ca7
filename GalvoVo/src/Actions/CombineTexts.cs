/*
 * Joins Text 1 and Text 2, in that order, into the Result socket and continues; for example "ab"
 * and "cd" give "abcd".
 */
using UnityEngine;

namespace GalvoVo.Actions
{
	public class CombineTexts : BasicAction 
	{
		private const string TEXT_1 = "Text 1";
        private const string TEXT_2 = "Text 2";
        private const string RESULT = "Result";

		public override void DoAction (BasicCondition parentCondition)
		{
			base.DoAction (parentCondition);
            string text1 = parameters.GetSocketData(TEXT_1);
            string text2 = parameters.GetSocketData(TEXT_2);
            string result = text1 + text2;

            parameters.SetSocketData(RESULT, result);

			DoNext (mainEvent);
		}
	}
}
