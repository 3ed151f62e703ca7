/*
 * Export-status popup: callers set its body text, reveal the close button and toggle the publish
 * button, which opens the project manager's publish window when pressed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ZenneTra.Creator
{
    public class ExportProgress : PopupBase
    {
        public Text body;
        public Button closeButton;
        public Button publishButton;

        public void SetMessage(string message)
        {
            body.text = message;
        }

        public void DisplayControls()
        {
            closeButton.gameObject.SetActive(true);
        }

        public void Publish()
        {
            OMap.Get<ProjectManager>().OpenPublishProjectWindow();
        }

        public void ShowPublish(bool show)
        {
            publishButton.gameObject.SetActive(show);
        }
    }
}
