/*
 * Popup listing the current project's server backups, newest first, so that one can be restored.
 * Show clears the list and requests the backups; LoadRestoreList sorts them with this class's own
 * Compare and adds a RestoreProjectItem per backup. When an item finishes downloading it calls
 * OnProjectRestoreDownloaded, which loads the backup's project file and then closes and destroys
 * this window.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using System;
using ZenneTra.Serialization;

public class RestoreProjectWindow : PopupBase, IComparer<ProjectBackup>
{
    public static RestoreProjectWindow instance
    {
        get;
        private set;
    }

    public RectTransform itemPrefab;
    public RectTransform container;

    /// <summary>
    /// Orders backups by descending creation date. It never returns 0, so equal dates compare as 1.
    /// </summary>
    public int Compare(ProjectBackup x, ProjectBackup y)
    {
        return (x.CreationDate > y.CreationDate ? -1 : 1);
    }

    public void Clear()
    {
        // Destroy is deferred to the end of the frame, so childCount and the child indices stay
        // stable during this loop.
        for(int i = 0; i < container.childCount; i++)
        {
            Destroy(container.GetChild(i).gameObject);
        }
    }

    public override void Show()
    {
        base.Show();

        Clear();
        OMap.Get<ProjectWebController>().RequestBackupList(OMap.Get<ProjectManager>().projectID, (www) =>
        {
            var backupList = JsonConvert.DeserializeObject<List<ProjectBackup>>(www.text);
            LoadRestoreList(backupList);
        });
    }

    public override void Initialize(PopupManager owner, bool ownsFocus = true)
    {
        base.Initialize(owner, ownsFocus);
        // The static instance is set when the popup is initialised.
        instance = this;
    }

    public void LoadRestoreList(List<ProjectBackup> backupList)
    {
        PopupManager.instance.Hide(LoadingPopup.instance);

        backupList.Sort(this);
        for (int i = 0; i < backupList.Count; i++)
        {
            _AddProjectSave(backupList[i]);
        }
    }

    private void _AddProjectSave(ProjectBackup data)
    {
        var go = Instantiate<RectTransform>(itemPrefab);
        go.SetParent(container.transform, false);
        
        var itemScript = go.GetComponent<RestoreProjectItem>();
        itemScript.Initialize(data, this);
    }

    public void OnProjectRestoreDownloaded(ProjectBackup backup)
    {
        ProjectManager mgr = OMap.Get<ProjectManager>();
        // The name is read before the backup is loaded and written back to the title afterwards;
        // with no project details the title is emptied.
        string projectName = (mgr.projectDetails == null ? string.Empty : mgr.projectDetails.Name);
        
        mgr.LoadProject(JsonConvert.DeserializeObject<FullProjectData>(backup.ProjectFile), false);
        OMap.Get<MainManager>().projectText.text = projectName;

        OMap.Get<PopupManager>().Hide(LoadingPopup.instance);
        // After a restore, the window closes and destroys its own game object.
        Close();
        Destroy(gameObject);
    }
}
