/*
 * Fills a project settings form from BasicProjectData and later sends the edited values to the
 * server. Initialize fills the text fields and the category dropdown, and gives each banner one
 * screenshot entry. SaveSettingsToServer checks the name, then starts a coroutine that sends a
 * settings update plus one upload or delete request for each changed banner. The coroutine waits
 * on all requests and reports the outcome in a dialog. Request callbacks write into the shared
 * _error field, which is read only after every request has been waited on.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using UnityEngine.UI;

using ZenneTra.GUI;
using ZenneTra.Serialization;
using Creator.Localisation;

public class ProjectSettings : MonoBehaviour
{
    /// <summary>
    /// A save keeps only one error. Each failing callback overwrites _error, so the dialog reflects
    /// whichever failing callback ran last.
    /// </summary>
    private enum Error
    {
        noError, settingFormsFailedToUpdate, imageUpdatingImage, imageDeletingImage
    };

    [Header("UI")]
    [SerializeField] InputField _entitiNameField;
    [SerializeField] InputField _descriptionField;
    [SerializeField] Dropdown _categoryDropdown;
    [SerializeField] InputField _keywordsField;
    [SerializeField] InputField _developerTokenLabel;

    /// <summary>
    /// Banner i maps to screenshot slot i. Initialize indexes this list by the screenshot count, so
    /// it must hold at least as many banners as data.screenShots has entries.
    /// </summary>
    [SerializeField] List<EditorSettingsBanner> _banners; 

    public ZenneTra.GUI.ColorButton colorButton;

    private BasicProjectData _data;
    private Error _error;

    public void Initialize(BasicProjectData data)
    {
        List<Dropdown.OptionData> categories = new List<Dropdown.OptionData>();
        int currentIndex = 0;
        // Builds the dropdown options from the shared category list and remembers the index that
        // matches data.category. If nothing matches, for example a null or removed category, the
        // dropdown shows the first option.
        for (int i = 0; i < GUISceneSelector.projectCategories.Count; i++)
        {
            string categoryItem = GUISceneSelector.projectCategories[i];
            categories.Add(new Dropdown.OptionData(categoryItem));
            if (data.category == categoryItem)
                currentIndex = i;
        }

        _data = data;
        _entitiNameField.text = data.name;
        // A null description or null keywords appear as empty text.
        _descriptionField.text = data.description == null ? string.Empty : data.description;
        _categoryDropdown.options = categories;
        _categoryDropdown.value = currentIndex;
        _keywordsField.text = data.keywords == null ? string.Empty : data.keywords;
        _developerTokenLabel.text = data.token;

        // A project without screenshots gets one empty string per banner, written back into data,
        // so every banner starts empty.
        if (data.screenShots == null)
        {
            data.screenShots = new List<string>();
            foreach (var banner in _banners)
            {
                data.screenShots.Add(string.Empty);
            }
        }
        for (int i = 0; i < data.screenShots.Count; i++)
        {
            _banners[i].Initialize(data.screenShots[i]);
        }
    }
    
    private bool ValidateSettings()
    {
        // A name of zero or one character, such as "A", shows an alert and sends nothing.
        if (String.IsNullOrEmpty(_entitiNameField.text) || _entitiNameField.text.Length < 2)
        {
            OMap.Get<PopupManager>().ShowAlertDialog(OMap.Get<LocalisationDatabase>().Get(150, "Error"),
                                                     OMap.Get<LocalisationDatabase>().Get(179, "Please enter a project name that is 2 or more characters long"),
                                                     OMap.Get<LocalisationDatabase>().Get(63, "Ok"),
                                                     null,
                                                     null,
                                                     TextAnchor.UpperCenter);
            return false;
        }
        return true;
    }

    public void SaveSettingsToServer()
    {
        // The check runs before the coroutine, so a rejected name shows only the alert and never
        // the loading popup.
        if (!ValidateSettings()) return;
        StartCoroutine(_SaveSettingsToServerCoroutine());
    }

    IEnumerator _SaveSettingsToServerCoroutine()
    {
        // The project id comes from ProjectManager's loaded project, not from _data.
        string projectID = OMap.Get<ProjectManager>().fullProjectData.guid.ToString();
        var comManager = OMap.Get<CommunicationManager>();

        Debug.LogWarning("settings of project id: " + projectID);

        // The main title changes right away, before the server has confirmed the save.
        OMap.Get<MainManager>().projectText.text = _entitiNameField.text;

        // Holds each request's downloader so that all of them are waited on before the result is
        // judged.
        List<WWW> waitList = new List<WWW>();

        // Cleared so that an error from an earlier save cannot affect this one.
        _error = Error.noError;

        LoadingPopup.instance.Label.text = OMap.Get<LocalisationDatabase>().Get(236, "Saving project setting");
        PopupManager.instance.ShowPopup(LoadingPopup.instance);

        // The category is sent as the dropdown's caption text, the label shown, rather than its
        // index.
        waitList.Add(OMap.Get<ProjectWebController>().UpdateProjectSettings(projectID,
                                                                        _entitiNameField.text,
                                                                        _descriptionField.text,
                                                                        _categoryDropdown.captionText.text,
                                                                        _keywordsField.text,
                                                                        (www) =>
                                                                        {
                                                                            if (!string.IsNullOrEmpty(www.error))
                                                                            {
                                                                                Debug.LogError(www.error + "\n" + www.text);
                                                                                _error = Error.settingFormsFailedToUpdate;
                                                                            }
                                                                        }).requestDownloader);

        for (int i = 0; i < _banners.Count; i++)
        {
            var banner = _banners[i];

            // Only banners that have a chosen file and whose image differs from the last image
            // known to be on the server are uploaded.
            if (banner.file != null && banner.imageStateOnServer != banner.image)
            {
                // The limit is 2.5 * 1024 * 1024 = 2,621,440 bytes. A file that size or larger
                // triggers an alert and clears the banner's image, and no request is queued for
                // it. It does not set _error, so the final dialog can still report success.
                if (System.IO.File.ReadAllBytes(banner.file.FullName).Length >= 2.5f * 1024 * 1024) 
                {
                    OMap.Get<PopupManager>().ShowAlertDialog(OMap.Get<LocalisationDatabase>().Get(150, "Error"),
                                                OMap.Get<LocalisationDatabase>().Get(165, "The file exceeds the maximum size of 2.5 megabytes. Please choose a different image"),
                                                OMap.Get<LocalisationDatabase>().Get(63, "Ok"),
                                                null,
                                                null,
                                                TextAnchor.UpperCenter);
                    banner.DeleteImage();
                }
                else
                {
                    // The index i tells the upload which screenshot slot it fills.
                    waitList.Add(OMap.Get<ProjectWebController>().UploadScreenshot(banner, projectID, i,
                                                                            (WWW www, EditorSettingsBanner bannerParam) =>
                                                                            {
                                                                                if (!string.IsNullOrEmpty(www.error))
                                                                                {
                                                                                    // On failure the banner's local image is cleared and
                                                                                    // the error is recorded.
                                                                                    if (bannerParam.image != null)
                                                                                        bannerParam.SetImage(null);
                                                                                    Debug.LogError(www.error + "\n" + www.text);
                                                                                    _error = Error.imageUpdatingImage;
                                                                                }
                                                                                else
                                                                                {
                                                                                    // On success the uploaded image becomes the recorded
                                                                                    // server state, so the next save skips this banner
                                                                                    // unless it changes again.
                                                                                    bannerParam.imageStateOnServer = bannerParam.image;
                                                                                }
                                                                            }).requestDownloader);
                }
            }
            // This check is separate from the upload branch. A banner emptied locally that still
            // has a server image queues a delete for its slot.
            if (banner.isEmptyLocal && banner.imageStateOnServer != null)
            {
                waitList.Add(OMap.Get<ProjectWebController>().DeleteScreenshot(banner, projectID, i, 
                                                                            (WWW www, EditorSettingsBanner bannerParam) =>
                                                                            {
                                                                                if (!string.IsNullOrEmpty(www.error))
                                                                                {
                                                                                    Debug.LogError(www.error + "\n" + www.text);
                                                                                    _error = Error.imageDeletingImage;
                                                                                }
                                                                                else
                                                                                {
                                                                                    // Clearing both the file and the server state keeps
                                                                                    // later saves from uploading or deleting this slot
                                                                                    // again.
                                                                                    bannerParam.file = null;
                                                                                    bannerParam.imageStateOnServer = null;
                                                                                }
                                                                            }).requestDownloader);
            }
        }

        // Each request is yielded on in turn, so _error is checked only after all of them have
        // been waited on.
        foreach (var downloader in waitList)
        {
            yield return downloader;
        }

        // The loading popup is hidden before any result dialog appears.
        OMap.Get<PopupManager>().Hide(LoadingPopup.instance);

        if (_error != Error.noError)
        {
            // Only one message is shown, the one matching the last error written.
            switch (_error)
            {
                case Error.settingFormsFailedToUpdate:
                    OMap.Get<PopupManager>().ShowAlertDialog(OMap.Get<LocalisationDatabase>().Get(150, "Error"),
                                                OMap.Get<LocalisationDatabase>().Get(160, "Failed to save settings. Please try again later"),
                                                OMap.Get<LocalisationDatabase>().Get(63, "Ok"),
                                                null,
                                                null,
                                                TextAnchor.UpperCenter);
                    break;
                case Error.imageUpdatingImage:
                    OMap.Get<PopupManager>().ShowAlertDialog(OMap.Get<LocalisationDatabase>().Get(150, "Error"),
                                                OMap.Get<LocalisationDatabase>().Get(161, "Failed to update image. Please try again later"),
                                                OMap.Get<LocalisationDatabase>().Get(63, "Ok"),
                                                null,
                                                null,
                                                TextAnchor.UpperCenter);
                    break;
                case Error.imageDeletingImage:
                    OMap.Get<PopupManager>().ShowAlertDialog(OMap.Get<LocalisationDatabase>().Get(150, "Error"),
                                                OMap.Get<LocalisationDatabase>().Get(162, "Failed to delete image. Please try again later"),
                                                OMap.Get<LocalisationDatabase>().Get(63, "Ok"),
                                                null,
                                                null,
                                                TextAnchor.UpperCenter);
                    break;

            }
        }
        else
        {
            // The callback passed with the success dialog hides the whole SettingsWindow.
            OMap.Get<PopupManager>().ShowAlertDialog(OMap.Get<LocalisationDatabase>().Get(164, "Success"),
                                    OMap.Get<LocalisationDatabase>().Get(163, "Settings updated succesfully"),
                                    OMap.Get<LocalisationDatabase>().Get(63, "Ok"),
                                    (param) =>
                                    {
                                        OMap.Get<PopupManager>().Hide(OMap.Get<SettingsWindow>());
                                    },
                                    null,
                                    TextAnchor.UpperCenter);
        }
    }
}
