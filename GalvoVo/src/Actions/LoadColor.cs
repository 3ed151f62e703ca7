using UnityEngine;

namespace GalvoVo.Actions
{
	public class LoadColor : BasicAction 
	{
		private const string VALUE = "Value";
        private const string KEY = "Key";

		public override void DoAction (BasicCondition parentCondition)
		{
			base.DoAction (parentCondition);

			// Keys are prefixed with the project guid and "_", so each project has its own values.
			// A missing key falls back to white.
			string _key = parameters.GetSocketData(KEY);
            //convert to data and then string to make sure it returns in correct format
			var color = Expressions.StringToColor(PlayerPrefs.GetString(PlatformManager.fullProjectData.guid + $"_{_key}", Color.white.ToString("F3")));
			parameters.SetSocketData(VALUE, color.ToString("F3"));

			DoNext (mainEvent);
		}
		
	}
}
