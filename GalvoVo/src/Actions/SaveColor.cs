using UnityEngine;

namespace GalvoVo.Actions
{
	public class SaveColor : BasicAction 
	{
		private const string VALUE = "Value";
        private const string KEY = "Key";

		public override void DoAction (BasicCondition parentCondition)
		{
			base.DoAction (parentCondition);

			string _key = parameters.GetSocketData(KEY);
            //convert to data and then string to make sure it saves in correct format
			var _value = Expressions.StringToColor(parameters.GetSocketData(VALUE));
			// Stored with three decimals in Unity's RGBA form, the same form LoadColor reads back.
			PlayerPrefs.SetString(PlatformManager.fullProjectData.guid + $"_{_key}", _value.ToString("F3"));

			DoNext (mainEvent);
		}
	}
}
