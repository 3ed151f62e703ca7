/*
 * Converts the TextFrom string into the output socket named by Type. Colours, flags, numbers and
 * vectors are parsed through Expressions. Object, option and text values are copied unchanged.
 * Numbers and vectors are written with four decimals, so "1.5" becomes "1.5000". An unmatched Type
 * writes nothing, but the chain still continues.
 */
using System;
using UnityEngine;

namespace GalvoVo.Actions
{
	public class FromText : BasicAction 
	{
        private const string TYPE = "Type";
        private const string TEXTFROM   = "TextFrom";

        private const string FLAG		= "Flag";
        private const string NUMBER		= "Number";
        private const string OBJECT		= "Object";
        private const string VECTOR		= "Vector";
        private const string COLOR		= "Color";
        private const string OPTION		= "Option";
        private const string TEXT		= "Text";

		public override void DoAction (BasicCondition parentCondition)
		{
			base.DoAction (parentCondition);
			string type = parameters.GetSocketData(TYPE, parentCondition);
			string textFrom = parameters.GetSocketData(TEXTFROM);

			// Each case writes only its own output socket, so the other type sockets keep whatever
			// they held before.
			switch(type)
			{
				case COLOR:
					var color = Expressions.NoUnityStringToColor(textFrom);
					parameters.SetSocketData(COLOR, color.ToString(), parentCondition);
					break;
				case FLAG:
					var b = Expressions.StringToBool(textFrom);
					parameters.SetSocketData(FLAG, b.ToString(), parentCondition);
					break;
				case NUMBER:
					var f = Expressions.StringToFloat(textFrom);
					parameters.SetSocketData(NUMBER, f.ToString("F4"));
					break;
				case OBJECT:
					parameters.SetSocketData(OBJECT, textFrom, parentCondition);
					break;
				case OPTION:
					parameters.SetSocketData(OPTION, textFrom, parentCondition);
					break;
				case TEXT:
					parameters.SetSocketData(TEXT, textFrom, parentCondition);
					break;
				case VECTOR:
					var v = Expressions.StringToVector3(textFrom);
					parameters.SetSocketData(VECTOR, v.ToString("F4"), parentCondition);
					break;
			}

			DoNext (mainEvent);
		}
	}
}
