/*
 * Popup that can be suppressed permanently through a PlayerPrefs flag or temporarily through
 * forceHide, with a shortcut into a how-do-I tutorial.
 */
using Creator.Localisation;
using UnityEngine;
using UnityEngine.UI;
using ZenneTra;

public class ViewingYourEntitiWindow : PopupBase
{
    private const string DONT_SHOW_PLAYERPREFS_KEY = "viewingYourEntiti_DontShow";

    /// <summary>
    /// Forces the window to hide, regardless of _dontShowAgainToggle value
    /// </summary>
    public static bool forceHide;

    public static bool shouldShowPopup
    {
        get
        {
            // True unless forceHide is set or the saved flag equals "true"; an absent key counts
            // as not set.
            return !forceHide && (!PlayerPrefs.HasKey(DONT_SHOW_PLAYERPREFS_KEY) || PlayerPrefs.GetString(DONT_SHOW_PLAYERPREFS_KEY) != "true");
        }
    }

    [SerializeField]
    private Toggle _dontShowAgainToggle;
    [SerializeField]
    private Text _tokenLabel;

    public override void Initialize(PopupManager owner, bool ownsFocus)
    {
        base.Initialize(owner, ownsFocus);
    }

    public override void Close()
    {
        if (_dontShowAgainToggle.isOn)
        {
            // The flag is only ever written as "true", so unticking the toggle later does not
            // clear it.
            PlayerPrefs.SetString(DONT_SHOW_PLAYERPREFS_KEY, "true");
        }

        base.Close();
    }


    private const int HOW_DO_I_TUTORIAL_ID = 55;

    public void ShowTokenTutorial()
    {
        // Opens the tutorial fetched by this ID and hides this popup.
        OMap.Get<HowDoIUI>().OpenTutorial(OMap.Get<HowDoIDatabase>().GetTutorialByID(HOW_DO_I_TUTORIAL_ID));
        OMap.Get<PopupManager>().Hide(this);
    }
}
