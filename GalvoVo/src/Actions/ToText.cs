/*
 * Copies the socket named by Type into Result as raw text and writes that text's character count
 * to Length. Both writes use the parent condition. Unlike FromText, nothing is parsed or
 * reformatted here.
 */
using System;
using UnityEngine;

namespace GalvoVo.Actions
{
	public class ToText : BasicAction 
	{
        private const string TYPE = "Type";

        private const string FLAG		= "Flag";
        private const string NUMBER		= "Number";
        private const string OBJECT		= "Object";
        private const string VECTOR		= "Vector";
        private const string COLOR		= "Color";
        private const string OPTION		= "Option";
        private const string TEXT		= "Text";

        private const string RESULT     = "Result";
        private const string LENGTH     = "Length";

		public override void DoAction (BasicCondition parentCondition)
		{
			base.DoAction (parentCondition);

			string type = parameters.GetSocketData(TYPE, parentCondition);
			string res = string.Empty;

			// An unknown Type leaves res empty, so Result becomes "" and Length "0".
			switch(type)
			{
				case COLOR:
					res = parameters.GetSocketData(COLOR, parentCondition);
					break;
				case FLAG:
					res = parameters.GetSocketData(FLAG, parentCondition);
					break;
				case NUMBER:
					res = parameters.GetSocketData(NUMBER, parentCondition);
					break;
				case OBJECT:
					res = parameters.GetSocketData(OBJECT, parentCondition);
					break;
				case OPTION:
					res = parameters.GetSocketData(OPTION, parentCondition);
					break;
				case TEXT:
					res = parameters.GetSocketData(TEXT, parentCondition);
					break;
				case VECTOR:
					res = parameters.GetSocketData(VECTOR, parentCondition);
					break;
			}
			// Length counts the stored characters; for example a Number socket holding "1.5000"
			// gives "6".
			parameters.SetSocketData(LENGTH, res.Length.ToString(), parentCondition);
            parameters.SetSocketData(RESULT, res, parentCondition);
			DoNext (mainEvent);
		}
	}
}
