using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace Creator.Localisation
{
	/// <summary>
	/// The editor's texts by record id, one table per language (0 is English), read from StreamingAssets/Localisation.json.
	/// A record missing from the language's table is taken from the English one, else it is the caller's own (English) text.
	/// </summary>
	public class LocalisationDatabase : MonoBehaviour
	{
		class LanguageTable
		{
			public string language;
			public Dictionary<int, string> texts = new Dictionary<int, string>();
		}

		public event Action onLanguageChanged;

		private List<LanguageTable> _languages = new List<LanguageTable>();
		/// <summary>
		/// Index into _languages; 0 is English.
		/// </summary>
		private int _language;

		public int language
		{
			get { return _language; }
			set
			{
				// Setting the current language again raises no event.
				if (_language == value)
				{
					return;
				}
				_language = value;
				if (onLanguageChanged != null)
				{
					onLanguageChanged();
				}
			}
		}

		void Awake()
		{
			string path = Path.Combine(Application.streamingAssetsPath, "Localisation.json");
			// Without the file the list stays empty, and every Get returns its fallback.
			if (File.Exists(path))
			{
				_languages = JsonConvert.DeserializeObject<List<LanguageTable>>(File.ReadAllText(path));
			}
		}

		public string Get(int id, string fallback = null, int languageId = -1)
		{
			string text;
			// Tries the requested language (the current one when languageId is negative), then
			// English. For example, with languageId 2 and no record 150 in that table, the English
			// text is used.
			foreach (int l in new[] { languageId < 0 ? _language : languageId, 0 })
			{
				if (l < _languages.Count && _languages[l].texts.TryGetValue(id, out text))
				{
					return text;
				}
			}
			return fallback;
		}
	}
}
