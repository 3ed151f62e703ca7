/*
 * Shows an alert telling the user to save the project and copy its developer token into the
 * viewer's settings in order to view it.
 */
using UnityEngine;
using Creator.Localisation;

namespace ZenneTra.SceneEditor {
  public class View : MonoBehaviour {
    public void OnClick ()
    {
      OMap.Get<PopupManager>().ShowAlertDialog("Viewing your ENTiTi", 
        "In order to view your entiti, please : " +
        "\n1) Save it. " +
        "\n2) Go to your viewer's settings. " +
        "\n3) Copy this developer token to the settings : " + OMap.Get<ProjectManager>().projectDetails.DeveloperToken, 
        "OK", null, null, TextAnchor.UpperLeft);
    }
  }
}
