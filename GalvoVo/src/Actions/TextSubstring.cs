/*
 * Extracts Amount characters of Source, starting at index From, into Result.
 */
using System;
using UnityEngine;

namespace GalvoVo.Actions
{
	public class TextSubstring : BasicAction 
	{
		private const string SOURCE = "Source";
        private const string FROM = "From";
        private const string AMOUNT = "Amount";
        private const string RESULT = "Result";

		public override void DoAction (BasicCondition parentCondition)
		{
			base.DoAction (parentCondition);
			string source = parameters.GetSocketData(SOURCE);

			float f = Expressions.StringToFloat(parameters.GetSocketData(FROM));
			float g = Expressions.StringToFloat(parameters.GetSocketData(AMOUNT));

			// Both numbers are rounded with Mathf.RoundToInt, so "abcdef" with From 1.4 and Amount
			// 3 gives from 1 and "bcd".
			int from = Mathf.RoundToInt(f);
			int amount = Mathf.RoundToInt(g);

			// When the range runs past the end, only a log is written and Result keeps its
			// previous value.
			if(from + amount <= source.Length)
			{
				string result = source.Substring(from, amount);	
				parameters.SetSocketData(RESULT, result);
			}
			else
			{
				Console.Log("Illeagal numbers", this);
			}

			DoNext (mainEvent);
		}
	}
}
