/*
 * Writes the zero-based index of the first occurrence of Lookfor inside Source to Result, or -1
 * when it is absent; for example "banana" and "na" give "2".
 */
using System;
using UnityEngine;

namespace GalvoVo.Actions
{
	public class FindInText : BasicAction 
	{
		private const string SOURCE = "Source";
        private const string LF = "Lookfor";
        private const string RESULT = "Result";
        

		public override void DoAction (BasicCondition parentCondition)
		{
			base.DoAction (parentCondition);
			string source = parameters.GetSocketData(SOURCE);
			string lookfor = parameters.GetSocketData(LF);

            parameters.SetSocketData(RESULT, source.IndexOf(lookfor).ToString());

			DoNext (mainEvent);
		}
	}
}
