/*
 * Welcome popup that offers video tutorials, the overview tutorial, or continuing to the project
 * explorer; each choice hides it.
 */
using UnityEngine;
using UnityEngine.UI;
using ZenneTra;

public class WelcomeWindow : PopupBase
{
    public OverviewTutorial overviewTutorial;
    public ProjectExplorer projectExplorer;
    public Toggle dontShowToggle;
    public string videoURL;

    public void OpenVideoTutorialsURL()
    {
        Application.OpenURL(videoURL);

        owner.Hide(this);
    }

    public void StartOverviewTutorial()
    {
        TutorialManager.instance.StartTutorial(overviewTutorial);
        owner.Hide(this);
    }

    public void OnOK()
    {
        // Stores whether the welcome window should open next time as the inverse of the don't-show
        // toggle, then opens the explorer with a cleared list and no exit button.
        LoginWindow.instance.shouldOpenWelcomeWindow = !dontShowToggle.isOn;
        projectExplorer.OpenProjectExplorer(true, false);
        owner.Hide(this);
    }

    public override void Submit()
    {
        base.Submit();

        OnOK();
    }
}
