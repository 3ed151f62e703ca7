/*
 * Writes the socket that matches DataType to PlayerPrefs under "<project guid>_<Key>". Colour,
 * flag, number and vector values are parsed and reformatted first, so they are stored in the same
 * fixed form LoadData produces. Option and text values are stored unchanged. An unrecognised
 * DataType stores an empty string under the key.
 */
using UnityEngine;

namespace GalvoVo.Actions
{
	public class SaveData : BasicAction 
	{
        private const string FLAG		= "Flag";
        private const string NUMBER		= "Number";
        private const string VECTOR		= "Vector";
        private const string COLOR		= "Color";
        private const string OPTION		= "Option";
        private const string TEXT		= "Text";
        private const string KEY        = "Key";
        private const string TYPE       = "DataType";

		public override void DoAction (BasicCondition parentCondition)
		{
			base.DoAction (parentCondition);
			string _key = parameters.GetSocketData(KEY);
			string _type = parameters.GetSocketData(TYPE, parentCondition);
			string _data = string.Empty;

			switch(_type)
			{
				case COLOR:
					var color = Expressions.StringToColor(parameters.GetSocketData(COLOR));
					_data = color.ToString("F3");
					break;
				case FLAG:
					var b = Expressions.StringToBool(parameters.GetSocketData(FLAG));
					_data = b.ToString();
					break;
				case NUMBER:
					var f = Expressions.StringToFloat(parameters.GetSocketData(NUMBER));
					// Numbers are stored with four decimals; for example "3" is saved as "3.0000".
					_data = f.ToString("F4");
					break;
				case OPTION:
					_data = parameters.GetSocketData(OPTION);
					break;
				case TEXT:
					_data = parameters.GetSocketData(TEXT);
					break;
				case VECTOR:
					var v = Expressions.StringToVector3(parameters.GetSocketData(VECTOR));
					_data = v.ToString("F4");
					break;
			}

            PlayerPrefs.SetString(PlatformManager.fullProjectData.guid + $"_{_key}", _data);

			DoNext (mainEvent);
		}
	}
}
