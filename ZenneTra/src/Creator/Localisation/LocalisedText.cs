using UnityEngine;
using UnityEngine.UI;

namespace Creator.Localisation
{
	/// <summary>
	/// Shows the localised text of its record on the Text beside it, and again when the language changes.
	/// The Text's own text is the fallback.
	/// </summary>
	[RequireComponent(typeof(Text))]
	public class LocalisedText : MonoBehaviour
	{
		[SerializeField]
		private int _recordIndex = -1;
		/// <summary>
		/// Taken from the Text on Awake and whenever recordIndex is set.
		/// </summary>
		private string _fallback;

		public int recordIndex
		{
			get { return _recordIndex; }
			set
			{
				_recordIndex = value;
				_fallback = GetComponent<Text>().text;
				_Refresh();
			}
		}

		void Awake()
		{
			_fallback = GetComponent<Text>().text;
		}

		void OnEnable()
		{
			// Subscribing in OnEnable and unsubscribing in OnDisable keeps disabled or destroyed
			// components from being refreshed.
			OMap.Get<LocalisationDatabase>().onLanguageChanged += _Refresh;
			_Refresh();
		}

		void OnDisable()
		{
			OMap.Get<LocalisationDatabase>().onLanguageChanged -= _Refresh;
		}

		private void _Refresh()
		{
			// The recordIndex setter may call this while the component is disabled. The text is
			// then updated by OnEnable.
			if (enabled)
			{
				GetComponent<Text>().text = OMap.Get<LocalisationDatabase>().Get(_recordIndex, _fallback);
			}
		}
	}
}
