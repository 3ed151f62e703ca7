/*
 * Popup that publishes the current project either publicly or behind a password. Show resets it to
 * the main form. On publish, the privacy toggles decide whether a password of at least four
 * characters is required, and ProjectManager performs the publish. On success the cached project
 * details are updated and one of two success panels replaces the form.
 */
using Creator.Localisation;
using UnityEngine;
using UnityEngine.UI;
using ZenneTra;

public class PublishProjectWindow : PopupBase
{
    [SerializeField]
    private Toggle _publicPrivacyToggle, _privatePrivacyToggle;

    [SerializeField]
    [Tooltip("Project password's input field")]
    private InputField _passwordInputField;

    [SerializeField]
    private GameObject _mainUI;
    [SerializeField]
    private GameObject _publicSuccessUI;
    [SerializeField]
    private GameObject _privateSuccessUI;

    [SerializeField]
    [Tooltip("The label that displays the password after privately publishing")]
    private Text _passwordLabel;

    /// <summary>
    /// Kept in step with the public toggle by OnPrivacyToggleChange; it starts as true, meaning
    /// public.
    /// </summary>
    private bool _isPublicPublish = true;

    public override void Show()
    {
        base.Show();

        _mainUI.SetActive(true);
        _publicSuccessUI.SetActive(false);
        _privateSuccessUI.SetActive(false);
    }

    public void OnPublishButtonClick()
    {
        bool privateMode = _privatePrivacyToggle.isOn;

        if (privateMode)
        {
            // A private publish needs a password of four or more characters; the IsNullOrEmpty
            // test runs first so that Length is never read on a null text.
            if (string.IsNullOrEmpty(_passwordInputField.text) || _passwordInputField.text.Length < 4)
            {
                OMap.Get<PopupManager>().ShowAlertDialog(
                    OMap.Get<LocalisationDatabase>().Get(Localisation.ERROR),
                    OMap.Get<LocalisationDatabase>().Get(Localisation.INSERT_PASSWORD_ERROR),
                    OMap.Get<LocalisationDatabase>().Get(Localisation.OK), null, null, TextAnchor.UpperCenter);
                return;
            }
        }

        // The viewing window is forced hidden while the publish runs and released only on success;
        // after an error forceHide stays true.
        ViewingYourEntitiWindow.forceHide = true;

        // The password field's text is sent in both modes. Public or private is taken from
        // _isPublicPublish, while privateMode reads the private toggle directly.
        OMap.Get<ProjectManager>().PublishCurrentProject(_passwordInputField.text, _isPublicPublish, (requestData) =>
        {
            if (!string.IsNullOrEmpty(requestData.error))
            {
                Debug.LogError("An error has occurred while publishing the project! " + requestData.error);
                PopupManager.instance.ShowAlertDialog(
                    OMap.Get<LocalisationDatabase>().Get(Localisation.PUBLISH_ERROR),
                    OMap.Get<LocalisationDatabase>().Get(Localisation.PUBLISH_ERROR_MESSAGE) + requestData.error,
                    OMap.Get<LocalisationDatabase>().Get(Localisation.OK), null, null, TextAnchor.UpperCenter);
            }
            else
            {
                OMap.Get<MainMenus>().RefreshPublishButton();
                // The cached details are marked published, the publish button is hidden, and the
                // password flag is set from the privacy mode.
                OMap.Get<ProjectManager>().projectDetails.Published = true;
                OMap.Get<ProjectManager>().projectDetails.DisplayPublishButton = false;
                OMap.Get<ProjectManager>().projectDetails.IsPasswordProtected = privateMode;

                PopupManager.instance.Hide(LoadingPopup.instance);
                OMap.Get<MainMenus>().RefreshPublishButton();

                _mainUI.gameObject.SetActive(false);

                if (privateMode)
                {
                    _privateSuccessUI.gameObject.SetActive(true);
                    // The entered password is shown on the private success panel.
                    _passwordLabel.text = _passwordInputField.text;
                }
                else
                {
                    _publicSuccessUI.gameObject.SetActive(true);
                }

                ViewingYourEntitiWindow.forceHide = false;
            }
        });
    }

    public void OnPrivacyToggleChange()
    {
        // Password entry is disabled while the public toggle is on.
        _isPublicPublish = _publicPrivacyToggle.isOn;
        _passwordInputField.interactable = !_isPublicPublish;
    }
}
