/*
 * One row in the restore list. It shows a backup's creator version and creation date, and when
 * clicked it downloads that backup and hands it to the RestoreProjectWindow that created the row.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using ZenneTra.Serialization;
using Creator.Localisation;

public class RestoreProjectItem : MonoBehaviour
{
    public Text title;
    public ProjectBackup projectBackup;

    private RestoreProjectWindow _owner;

    public void Initialize(ProjectBackup projectBackup, RestoreProjectWindow owner)
    {
        // Produces "<Version label>: <version><tab><Date label>: <date>" using localised labels.
        this.title.text = string.Format("{0}: {1}\t{2}: {3}",
            OMap.Get<LocalisationDatabase>().Get(Localisation.VERSION),
            projectBackup.CreatorVersion,
            OMap.Get<LocalisationDatabase>().Get(Localisation.DATE),
            projectBackup.CreationDate);

        this.projectBackup = projectBackup;
        this._owner = owner;
    }

    public void OnClick()
    {
        LoadingPopup.instance.Label.text = OMap.Get<LocalisationDatabase>().Get(Localisation.PROJECT_RESTORE_LOADING);
        PopupManager.instance.ShowPopup(LoadingPopup.instance);
        // The response text is parsed as a full ProjectBackup; the loading popup shown here is
        // hidden later by the owner window.
        OMap.Get<ProjectWebController>().RequestBackupFile(projectBackup, www =>
        {
            var backup = JsonConvert.DeserializeObject<ProjectBackup>(www.text);
            _owner.OnProjectRestoreDownloaded(backup);
        });
    }
}
