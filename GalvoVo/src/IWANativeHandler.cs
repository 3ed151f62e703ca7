/*
 * Declares native platform calls for one- and two-button dialogs with a bool callback, for
 * latitude and longitude, and for a session id.
 */
namespace GalvoVo
{
	using System;

	public interface IWANativeHandler
	{
		void ShowAlert (string title, string description, Action<bool> callback, string firstButtonText);

		void ShowConfirm (string title, string description, Action<bool> callback, string firstButtonText, string secondButtonText);

		float GetLatitude ();

		float GetLongitude ();

		string GetSessionId ();
	}
}
