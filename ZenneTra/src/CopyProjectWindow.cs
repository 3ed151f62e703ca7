using UnityEngine;
using UnityEngine.UI;
using Creator.Localisation;

/**
 * Copy project windowm which interafces the project system to request a project copy, either to another account,
 * or to the curren account. Available in the current project options.
 */
public class CopyProjectWindow : PopupBase
{
	/** Reference to the Email field used when copying to another account. Sends an invitation. */
	[SerializeField] InputField emailInputField;

	/** Reference to the Project Name field used to request a copy into the signed in account */
	[SerializeField] InputField projectNameInputField;

	/** Sends a request to copy the currently loaded project into the provided email account. */
	public void OnEmailToSomeoneElseButtonPressed()
	{
		// Validate email field
		if (string.IsNullOrEmpty (emailInputField.text)) {
			// Only an empty field is rejected, and the address format is not checked. On rejection
			// no request is sent and no loader is shown.
			OMap.Get<PopupManager>().ShowAlertDialog(OMap.Get<Creator.Localisation.LocalisationDatabase>().Get(150, "Error", -1), OMap.Get<Creator.Localisation.LocalisationDatabase>().Get(172, "Please insert the email of the account you wish to recieve a copy of this project", -1), OMap.Get<Creator.Localisation.LocalisationDatabase>().Get(63, "Ok", -1));
						return;
				}

		// Get the Project guid
		ProjectManager projectManager = OMap.Get<ProjectManager>();
		// The guid of the currently loaded project is the copy source. This needs fullProjectData
		// to be loaded when the button is pressed.
		string guid = projectManager.fullProjectData.guid.ToString();

		// Send request
		OMap.Get<ProjectWebController>().CopyProjectToAnotherAccount (guid, emailInputField.text, (WWW www) => {
								// Hide loader
								OMap.Get<PopupManager>().Hide(LoadingPopup.instance);

								// Check the error flag
								if (string.IsNullOrEmpty(www.error))
								{
									// Request succesful - show success message
									OMap.Get<PopupManager>().ShowAlertDialog(OMap.Get<Creator.Localisation.LocalisationDatabase>().Get(164, "Success", -1), OMap.Get<Creator.Localisation.LocalisationDatabase>().Get(173, "An invitation to accept the copy of your project has been sent to the provided email", -1), OMap.Get<Creator.Localisation.LocalisationDatabase>().Get(63, "Ok", -1));
									// The window closes only on success. On error it stays open
									// with the entered values so the user can retry.
									OMap.Get<PopupManager>().Hide(this);
									// Both fields are cleared, so the next opening of this window
									// starts empty.
									emailInputField.text = string.Empty;
									projectNameInputField.text = string.Empty;
								}
								else
								{
									// Display error message - show generic description and log the error
									OMap.Get<PopupManager>().ShowAlertDialog(OMap.Get<Creator.Localisation.LocalisationDatabase>().Get(150, "Error", -1), OMap.Get<Creator.Localisation.LocalisationDatabase>().Get(174, "An error has occured while copying the project. Please try again later", -1), OMap.Get<Creator.Localisation.LocalisationDatabase>().Get(63, "Ok", -1));
									// The user sees a generic message, and the raw request error
									// goes only to the log.
									Debug.LogError (www.error);
								}
							});

		// After sending the request the user must wait until a response is received
		LoadingPopup.instance.Label.text = OMap.Get<Creator.Localisation.LocalisationDatabase>().Get(238, "Copying...", -1);
		// The loader is shown after the request is issued. This relies on the response callback
		// running later, because it is what hides the loader again.
		OMap.Get<PopupManager> ().ShowPopup (LoadingPopup.instance);
	}

	/** Sends a request to copy the current project, but using the Project Name. Copies ito the signed-in account. */
	public void OnEmailToSelfPressed()
	{
		// Validate the project name
		if (string.IsNullOrEmpty (projectNameInputField.text)) {
			// Only an empty name is rejected. The email field plays no part in this path.
			OMap.Get<PopupManager>().ShowAlertDialog(OMap.Get<Creator.Localisation.LocalisationDatabase>().Get(150, "Error", -1), OMap.Get<Creator.Localisation.LocalisationDatabase>().Get(175, "Please insert the new name for the project", -1), OMap.Get<Creator.Localisation.LocalisationDatabase>().Get(63, "Ok", -1));
			return;
				}
		
		// Acquire the project GUID
		ProjectManager projectManager = OMap.Get<ProjectManager>();
		// The copy is made from the project that is loaded now.
		string guid = projectManager.fullProjectData.guid.ToString();
		
		// Send request
		OMap.Get<ProjectWebController>().CopyProjectToSelf (guid, projectNameInputField.text, (WWW www) =>
									    {
												// Hide loader
												OMap.Get<PopupManager>().Hide(LoadingPopup.instance);
												
												//Check the error flag
												if (string.IsNullOrEmpty(www.error))
												{
													// Success
													OMap.Get<PopupManager>().ShowAlertDialog(OMap.Get<Creator.Localisation.LocalisationDatabase>().Get(164, "Success", -1), OMap.Get<Creator.Localisation.LocalisationDatabase>().Get(176, "Project succesfully copied to your account", -1), OMap.Get<Creator.Localisation.LocalisationDatabase>().Get(63, "Ok", -1));
													OMap.Get<PopupManager>().Hide(this);
													// The email field is cleared too, so both copy paths
													// leave the window empty.
													emailInputField.text = string.Empty;
													projectNameInputField.text = string.Empty;
												}
												else
												{
													// Error - report it
													OMap.Get<PopupManager>().ShowAlertDialog(OMap.Get<Creator.Localisation.LocalisationDatabase>().Get(150, "Error", -1), OMap.Get<Creator.Localisation.LocalisationDatabase>().Get(177, "An error has occured while copying the project. Please try again later", -1), OMap.Get<Creator.Localisation.LocalisationDatabase>().Get(63, "Ok", -1));
													// The raw error goes only to the log, not to the
													// user.
													Debug.LogError (www.error);
												}
											});

		// Same as before - wait until the response is received
		LoadingPopup.instance.Label.text = OMap.Get<Creator.Localisation.LocalisationDatabase>().Get(238, "Copying...", -1);
		// As above, this relies on the response arriving after the loader is shown.
		OMap.Get<PopupManager> ().ShowPopup (LoadingPopup.instance);
	}
}
