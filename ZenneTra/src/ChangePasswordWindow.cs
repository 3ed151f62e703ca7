/*
 * Checks the three password fields in a fixed order and stops at the first failure with a
 * localised error alert. When all checks pass, it sends the old and new password through
 * AccountWebController and shows the shared loading popup. _OnChangePasswordDone later hides that
 * popup. It treats a response with no error and an empty body, after double quotes are stripped,
 * as success: the fields are cleared and the window closes. Otherwise it shows the server's text,
 * or the request error when the body is empty.
 */
using UnityEngine;
using UnityEngine.UI;

/**
 * Window for changing the password of the current user. Opens up from the bottom right profile button.
 */
public class ChangePasswordWindow : PopupBase
{
	/** Current (old) password field. */
	[SerializeField] private InputField _currentPasswordField;

	/** New password field */
	[SerializeField] private InputField _newPasswordField;

	/** Confirm new password field */
	[SerializeField] private InputField _confirmPasswordField;

	/** Upon ChangeMyPassword button click. Checks all validations, and executes the web request to change the user password */
	public void OnChangePasswordButtonClick()
	{
		// Validate the fields
		if (string.IsNullOrEmpty (_currentPasswordField.text))
		{
			// Each alert takes its title, message and button text from LocalisationDatabase by
			// number, with an English string passed beside each number.
			OMap.Get<PopupManager> ().ShowAlertDialog(OMap.Get<Creator.Localisation.LocalisationDatabase> ().Get(150, "Error", -1), OMap.Get<Creator.Localisation.LocalisationDatabase> ().Get(171, "Please type your current password", -1), OMap.Get<Creator.Localisation.LocalisationDatabase> ().Get(63, "Ok", -1));
			return;
		}
		if (string.IsNullOrEmpty (_newPasswordField.text))
		{
			OMap.Get<PopupManager> ().ShowAlertDialog(OMap.Get<Creator.Localisation.LocalisationDatabase> ().Get(150, "Error", -1), OMap.Get<Creator.Localisation.LocalisationDatabase> ().Get(170, "Please type your new password", -1), OMap.Get<Creator.Localisation.LocalisationDatabase> ().Get(63, "Ok", -1));
			return;
		}
		if (string.IsNullOrEmpty (_confirmPasswordField.text))
		{
			OMap.Get<PopupManager> ().ShowAlertDialog (OMap.Get<Creator.Localisation.LocalisationDatabase> ().Get (150, "Error", -1), OMap.Get<Creator.Localisation.LocalisationDatabase> ().Get (169, "Please type your new password again", -1), OMap.Get<Creator.Localisation.LocalisationDatabase> ().Get (63, "Ok", -1));
			return;
		}
		// This is reached only when all three fields are non-empty, and the comparison is exact
		// and case-sensitive.
		if (_newPasswordField.text != _confirmPasswordField.text) {
			OMap.Get<PopupManager> ().ShowAlertDialog (OMap.Get<Creator.Localisation.LocalisationDatabase> ().Get (150, "Error", -1), OMap.Get<Creator.Localisation.LocalisationDatabase> ().Get (168, "New password does not match the confirm password", -1), OMap.Get<Creator.Localisation.LocalisationDatabase> ().Get (63, "Ok", -1));
			return;
		}
		// This runs after the match check, so the new and confirm texts are equal here.
		if (_newPasswordField.text == _currentPasswordField.text) {
			OMap.Get<PopupManager> ().ShowAlertDialog (OMap.Get<Creator.Localisation.LocalisationDatabase> ().Get (150, "Error", -1), OMap.Get<Creator.Localisation.LocalisationDatabase> ().Get (167, "New password can not be equal to the current password", -1), OMap.Get<Creator.Localisation.LocalisationDatabase> ().Get (63, "Ok", -1));
			return;
		}

		// Send the request
		OMap.Get<AccountWebController>().ChangePassword(_currentPasswordField.text, _newPasswordField.text, _OnChangePasswordDone);
		// Show loading spinner
		LoadingPopup.instance.Label.text = OMap.Get<Creator.Localisation.LocalisationDatabase>().Get(237, "Changing password. please wait.", -1);
		// The popup is shown after the request is started, and the response handler hides it.
		OMap.Get<PopupManager> ().ShowPopup (LoadingPopup.instance);
	}

	/** called when receiving a response to the change password webrequest. */
	private void _OnChangePasswordDone(WWW requestData)
	{
		// Hide the loading spinner
		OMap.Get<PopupManager> ().Hide (LoadingPopup.instance);
		// Removing quotes lets a body of just "" count as empty, so it passes the success test
		// below.
		string receivedData = requestData.data.Replace ("\"", string.Empty);

		// Empty data means successful operation
		if (string.IsNullOrEmpty(requestData.error) && string.IsNullOrEmpty(receivedData))
		{
			OMap.Get<PopupManager> ().ShowAlertDialog (OMap.Get<Creator.Localisation.LocalisationDatabase> ().Get (164, "Success", -1), OMap.Get<Creator.Localisation.LocalisationDatabase> ().Get (166, "Password changed succesfully", -1), OMap.Get<Creator.Localisation.LocalisationDatabase> ().Get (63, "Ok", -1));
			OMap.Get<PopupManager> ().Hide (LoadingPopup.instance);
			OMap.Get<PopupManager> ().Hide (this);
			// Fields are cleared only on success, so after an error the user can retry without
			// retyping.
			_currentPasswordField.text = string.Empty;
			_newPasswordField.text = string.Empty;
			_confirmPasswordField.text = string.Empty;
		}
		else //Error occured
		{
			// A non-empty body takes precedence over requestData.error as the alert message.
			OMap.Get<PopupManager> ().ShowAlertDialog (OMap.Get<Creator.Localisation.LocalisationDatabase> ().Get (150, "Error", -1), string.IsNullOrEmpty(receivedData) ? requestData.error : receivedData, OMap.Get<Creator.Localisation.LocalisationDatabase> ().Get (63, "Ok", -1));
			Debug.Log (requestData.error + requestData.data);
		}
	}
}
