/*
 * Copies the raw string stored under "<project guid>_<Key>" in PlayerPrefs into Value without
 * parsing it, and falls back to "0" when the key is missing.
 */
using UnityEngine;

namespace GalvoVo.Actions
{
	public class LoadNumber : BasicAction 
	{
		private const string VALUE = "Value";
        private const string KEY = "Key";

		public override void DoAction (BasicCondition parentCondition)
		{
			base.DoAction (parentCondition);

			string _key = parameters.GetSocketData(KEY);
            string _value = PlayerPrefs.GetString(PlatformManager.fullProjectData.guid + $"_{_key}", "0");

            parameters.SetSocketData(VALUE, _value);

			DoNext (mainEvent);
		}
	}
}
