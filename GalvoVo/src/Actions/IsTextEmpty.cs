/*
 * Writes "True" to Result when Source is null or empty and "False" otherwise; a single space
 * counts as not empty.
 */
using UnityEngine;

namespace GalvoVo.Actions
{
	public class IsTextEmpty : BasicAction 
	{
		private const string SOURCE = "Source";
        private const string RESULT = "Result";

		public override void DoAction (BasicCondition parentCondition)
		{
			base.DoAction (parentCondition);

			string source = parameters.GetSocketData(SOURCE);
            bool result = string.IsNullOrEmpty(source);
            parameters.SetSocketData(RESULT, result.ToString());

			DoNext (mainEvent);
		}
	}
}
