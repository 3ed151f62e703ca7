/*
 * Stores the Value socket unchanged under "<project guid>_<Key>" in PlayerPrefs, where LoadText
 * can read it back for the same project.
 */
using UnityEngine;

namespace GalvoVo.Actions
{
	public class SaveText : BasicAction 
	{
		private const string VALUE = "Value";
        private const string KEY = "Key";

		public override void DoAction (BasicCondition parentCondition)
		{
			base.DoAction (parentCondition);

			string _key = parameters.GetSocketData(KEY);
			string _value = parameters.GetSocketData(VALUE);
			PlayerPrefs.SetString(PlatformManager.fullProjectData.guid + $"_{_key}", _value);

			DoNext (mainEvent);
		}
	}
}
