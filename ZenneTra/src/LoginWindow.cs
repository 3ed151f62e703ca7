/*
 * Login popup. Initialize restores the last username from PlayerPrefs, and the Login button or
 * Enter sends the credentials through CommunicationManager.Login. Success hides the popup, opens
 * the project explorer and shows the logged-in name; failure may show an alert.
 * loginButton.interactable serves as the in-flight flag: it is cleared when a request starts and
 * set again in both callbacks. Register and forgot-password links are built on baseWebsiteDomain,
 * which MainManager sets per region.
 */
using Creator.Localisation;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZenneTra;

public class LoginWindow : PopupBase
{
    public string baseWebsiteDomain;

    public Text error;

    public InputField username;

    public InputField password;

    public Button loginButton;

    public ProjectExplorer projectExplorer;

    public Text versionText;

    private string welcomeWindowPrefsKey = "shouldOpenWelcomeWindow";

    /// <summary>
    /// Set in Initialize; MainManager writes baseWebsiteDomain through it, so this popup must be
    /// initialised before a region is applied.
    /// </summary>
    public static LoginWindow instance
    {
        get;
        private set;
    }

    private string RegisterUrl
    {
        get { return baseWebsiteDomain + "/Account/Register"; }
    }

    private string ForgotPasswordUrl
    {
        get { return baseWebsiteDomain + "/Account/Forgotpassword"; }
    }

    /// <summary>
    /// Stored as the string "true" or "false"; a missing key or any other value reads as false.
    /// </summary>
    public bool shouldOpenWelcomeWindow
    {
        get
        {
            if (PlayerPrefs.HasKey(welcomeWindowPrefsKey))
            {
                return (PlayerPrefs.GetString(welcomeWindowPrefsKey) == "true") ? true : false;
            }
            return false;
        }
        set
        {
            PlayerPrefs.SetString(welcomeWindowPrefsKey, (value == false) ? "false" : "true");
        }
    }

    public override void Initialize(PopupManager owner, bool ownsFocus = true)
    {
        base.Initialize(owner, ownsFocus);
        instance = this;
        username.text = PlayerPrefs.GetString("username");
    }

    public void SaveUsername()
    {
        PlayerPrefs.SetString("username", username.text);
    }

    /// <summary>
    /// Close does nothing here; on success the window is hidden through owner.Hide instead.
    /// </summary>
    public override void Close()
    {
    }

    protected override void Update()
    {
        if (gameObject.activeInHierarchy && loginButton.interactable)
        {
            if (Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.KeypadEnter))
            {
                // Removes Environment.NewLine sequences that may have been typed into the field
                // before the password is submitted.
                password.text = password.text.Replace(Environment.NewLine, string.Empty);
                Login();
            }
        }
    }

    /// <summary>
    /// Shape of the JSON error body; the field names match the JSON keys read by the deserializer.
    /// </summary>
    [Serializable]
    private class LoginError
    {
        public string error;

        public string error_description;
    }

    public void Login()
    {
        // Blocks a second submit while a request is still pending.
        if (!loginButton.interactable)
            return;

        loginButton.interactable = false;
        OMap.Get<CommunicationManager>().Login(username.text, password.text, new Action(OnLoginSuccesful), new Action<string, string, Dictionary<string, string>>(OnLoginFailed));
    }

    public void OnLoginSuccesful()
    {
        owner.Hide(this);

        projectExplorer.OpenProjectExplorer(true, false);

        MainManager.instance.welcomeUserText.text = OMap.Get<LocalisationDatabase>().Get(268, "<color='#999999'>Logged as:</color>", -1) + " " + OMap.Get<CommunicationManager>().userName;
        // The LocalisedText component is switched off so it does not replace the composed text.
        MainManager.instance.welcomeUserText.GetComponent<LocalisedText>().enabled = false;

        loginButton.interactable = true;
    }

    public void OnLoginFailed(string content, string error, Dictionary<string, string> responseHeaders)
    {
        if (!string.IsNullOrEmpty(error))
        {
            LoginError parsedMessage = null;
            // A body that cannot be parsed is ignored; parsedMessage stays null and only the
            // connection check below can raise an alert.
            try
            {
                parsedMessage = JsonConvert.DeserializeObject<LoginError>(content);
            }
            catch (JsonException)
            {
            }

            // The two checks are independent, so both alerts can appear; if neither matches,
            // nothing is shown and only the button is re-enabled.
            if (parsedMessage != null && parsedMessage.error != null && parsedMessage.error.Contains("invalid_grant"))
            {
                PopupManager.instance.ShowAlertDialog(OMap.Get<LocalisationDatabase>().Get(193, "Login error", -1), parsedMessage.error_description, OMap.Get<LocalisationDatabase>().Get(63, "Ok", -1), null, null, TextAnchor.UpperCenter);
            }
            if (error.Contains("Could not resolve host"))
            {
                PopupManager.instance.ShowAlertDialog(OMap.Get<LocalisationDatabase>().Get(193, "Login error", -1), OMap.Get<LocalisationDatabase>().Get(194, "Could not reach server. Please check your internet connection", -1), OMap.Get<LocalisationDatabase>().Get(63, "Ok", -1), null, null, TextAnchor.UpperCenter);
            }
        }

        // Re-enabled for every failure, including when error is empty.
        loginButton.interactable = true;
    }

    public void OpenRegisterInBrowser()
    {
        Debug.Log("Starting url: " + RegisterUrl);
        Application.OpenURL(RegisterUrl);
    }

    public void OpenForgotPasswordInBrowser()
    {
        Debug.Log("Starting url: " + ForgotPasswordUrl);
        Application.OpenURL(ForgotPasswordUrl);
    }
}
