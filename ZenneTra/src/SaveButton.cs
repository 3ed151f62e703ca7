/*
 * Button label that follows ProjectManager's save events. During a save it shows the saving text
 * and cannot be clicked; on success or error it returns to the save text and becomes clickable
 * again.
 */
using Creator.Localisation;
using UnityEngine;
using UnityEngine.UI;
using ZenneTra;

public class SaveButton : MonoBehaviour
{
    [SerializeField]
    private Text _title;

    private void Awake()
    {
        // Subscribed in Awake, so ProjectManager must already be available from OMap when this
        // object wakes.
        OMap.Get<ProjectManager>().onProjectSaveStarted += _OnSave;
        OMap.Get<ProjectManager>().onProjectSaveCompletedSuccesfuly += _OnDone;
        OMap.Get<ProjectManager>().onProjectCompletedError += _OnError;
    }

    private void _OnSave()
    {
        _title.text = OMap.Get<LocalisationDatabase>().Get(Localisation.SAVE_SAVING);
        GetComponent<Button>().interactable = false;
    }

    private void _OnDone()
    {
        _title.text = OMap.Get<LocalisationDatabase>().Get(Localisation.SAVE);
        GetComponent<Button>().interactable = true;
    }

    private void _OnError(string error)
    {
        _OnDone();
    }
}
