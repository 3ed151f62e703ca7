/*
 * Reads a value from PlayerPrefs under the key "<project guid>_<Key>", which ties stored values to
 * the current project. The value goes to the output socket that matches DataType. Colours, flags,
 * numbers and vectors are parsed and reformatted into a fixed form. A missing key yields white,
 * false, 0 or the zero vector. Option and text values come back exactly as stored, empty by
 * default.
 */
using UnityEngine;

namespace GalvoVo.Actions
{
	public class LoadData : BasicAction 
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
			// With an unrecognised DataType, the socket stays Flag and the data stays empty, so an
			// empty string is written to Flag.
			string _socket = FLAG;

			switch(_type)
			{
				case COLOR:
					_socket = COLOR;
					var color = Expressions.StringToColor(PlayerPrefs.GetString(PlatformManager.fullProjectData.guid + $"_{_key}", Color.white.ToString("F3")));
					_data = color.ToString("F3");
					break;
				case FLAG:
					_socket = FLAG;
					var b = Expressions.StringToBool(PlayerPrefs.GetString(PlatformManager.fullProjectData.guid + $"_{_key}", false.ToString()));
					_data = b.ToString();
					break;
				case NUMBER:
					_socket = NUMBER;
					// For example, a stored "2.5" becomes "2.5000", and a missing key reads "0"
					// and becomes "0.0000".
					var f = Expressions.StringToFloat(PlayerPrefs.GetString(PlatformManager.fullProjectData.guid + $"_{_key}", 0.ToString()));
					_data = f.ToString("F4");
					break;
				case OPTION:
					_socket = OPTION;
					_data = PlayerPrefs.GetString(PlatformManager.fullProjectData.guid + $"_{_key}", string.Empty);
					break;
				case TEXT:
					_socket = TEXT;
					_data = PlayerPrefs.GetString(PlatformManager.fullProjectData.guid + $"_{_key}", string.Empty);
					break;
				case VECTOR:
					_socket = VECTOR;
					var v = Expressions.StringToVector3(PlayerPrefs.GetString(PlatformManager.fullProjectData.guid + $"_{_key}", Vector3.zero.ToString("F4")));
					_data = v.ToString("F4");
					break;
			}

			parameters.SetSocketData(_socket, _data);

			DoNext (mainEvent);
		}
	}
}
