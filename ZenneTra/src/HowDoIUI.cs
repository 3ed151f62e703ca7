using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The "How do I" help: its button is shown while a project is open; a tutorial opens in the help panel and its link in the browser.
/// </summary>
public class HowDoIUI : MonoBehaviour
{
    public GameObject howDoIButton;
    public RectTransform tutorialPanel;
    public Text titleText;
    public Text contentText;

    public void ToggleUI(bool show)
    {
        howDoIButton.SetActive(show);

        HowDoIDatabase database = OMap.Get<HowDoIDatabase>();
        // Loads only while nothing is loaded, so after a failed load the next show tries again.
        if (show && !database.isLoaded)
        {
            database.Load(null);
        }
    }

    public void OpenTutorial(HowDoIDatabase.Tutorial tutorial)
    {
        if (tutorial == null)
        {
            Debug.LogWarning("How Do I tutorial not found");
            return;
        }

        titleText.text = tutorial.title;
        contentText.text = tutorial.text;
        tutorialPanel.gameObject.SetActive(true);

        // The panel text is shown either way; the browser opens only when there is a link.
        if (!string.IsNullOrEmpty(tutorial.url))
        {
            Application.OpenURL(tutorial.url);
        }
    }

    public void CloseTutorial()
    {
        tutorialPanel.gameObject.SetActive(false);
    }
}
