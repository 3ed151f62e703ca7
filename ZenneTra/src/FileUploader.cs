/*
 * Uploads one local file to the server in a coroutine and reports the result. Setup stores the
 * file, callbacks and placeholder asset; BeginUpload then starts UploadFile. UploadFile reads the
 * file from disk, checks its size against a per-type limit and its extension against
 * ValidFileExtensions, and posts it as a form with a bearer token. While the post runs, it updates
 * the matching explorer button's progress each frame. On success it fills UploadingFile from the
 * JSON response, reloads the library and calls the completion callback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using Newtonsoft.Json;
using ZenneTra.Library;
using Creator.Localisation;
using System.Linq;

public class FileUploader : MonoBehaviour
{
    public Action<DataAsset> UploadCompletionCallback;
    public Action<string> UploadErrorCallback;

    public FileInfo FileToUpload;
    public LibraryFolder UploadFolder;
    public string UploadingFileID;
    public DataAsset UploadingFile;

    public List<string> ValidFileExtensions;

    /// <summary>
    /// Limits in megabytes; UploadFile multiplies them by 1024 * 1024 before comparing them with
    /// the byte size.
    /// </summary>
    public float maximumImageSize;
    public float maximumVideoSize;
    public float maximumSoundSize;
    public float maximumModelSize;
    public float maximumTextSize;

    /// <summary>
    /// Must run before BeginUpload, because UploadFile reads each field set here.
    /// </summary>
    public void Setup(FileInfo fileToUpload,
        Action<DataAsset> uploadCompletionCallback,
        Action<string> uploadErrorCallback,
        LibraryFolder uploadFolder, 
        string uploadingFileID,
        DataAsset uploadingFile)
    {
        UploadCompletionCallback = uploadCompletionCallback;
        UploadErrorCallback = uploadErrorCallback;
        UploadingFileID = uploadingFileID;
        UploadingFile = uploadingFile;
        FileToUpload = fileToUpload;
        UploadFolder = uploadFolder;
    }

    public void BeginUpload(string uploadURL)
    {
        StartCoroutine(UploadFile(uploadURL));
    }

    IEnumerator UploadFile(string uploadURL)
    {        
        Debug.Log("Uploading " + FileToUpload.Name);

        OMap.Get<Explorer>().uploadFolder = UploadFolder;

        // FileInfo's string form is its path, so the file is read from disk through a file URL;
        // the bytes are later added to the upload form.
        WWW localFile = new WWW("file:///" + FileToUpload);
        yield return localFile;
        if (localFile.error != null)
        {
            PopupManager.instance.ShowAlertDialog(OMap.Get<LocalisationDatabase>().Get(152, "Upload failed"),
                string.Format(OMap.Get<LocalisationDatabase>().Get(157, "Couldn't upload {0}: {1}"), FileToUpload.Name, localFile.error),
                OMap.Get<LocalisationDatabase>().Get(63, "Ok")
                );

            if (UploadErrorCallback != null)
                UploadErrorCallback("error 1 : "+localFile.error);

            OMap.Get<LibraryManager>().fileExplorer.RemoveUploadingFile(UploadingFileID);

            yield break;
        }
        else
        {
            //Check file size
            string fileExtension = FileToUpload.Extension.ToLower();

            // Starts at the image limit, so an extension outside every group is checked against
            // maximumImageSize with an empty type name.
            float fileSize = this.maximumImageSize;
            string extensionName = string.Empty;

            if (fileExtension == ".png" || fileExtension == ".jpg")
            {
                extensionName = "Image";
                fileSize = maximumImageSize;
            }

            if (fileExtension == ".mp4" || fileExtension == ".mov" || fileExtension == ".avi")
            {
                extensionName = "Video";
                fileSize = maximumVideoSize;
            }

            if (fileExtension == ".wav" || fileExtension == ".mp3" || fileExtension == ".ogg" || fileExtension == ".aiff" || fileExtension == ".ac3")
            {
                extensionName = "Audio";
                fileSize = maximumSoundSize;
            }

            if (fileExtension == ".fbx" || fileExtension == ".obj" || fileExtension == ".dae" || fileExtension == ".stl")
            {
                extensionName = "Model";
                fileSize = maximumModelSize;
            }

            if (fileExtension == ".csv")
            {
                extensionName = "Text";
                fileSize = maximumTextSize;
            }

            // Example: a maximumVideoSize of 50 gives a limit of 52,428,800 bytes, and a file of
            // exactly that size is rejected because the test is >=.
            if (localFile.size >= fileSize * 1024 * 1024)
            {
                PopupManager.instance.ShowAlertDialog(OMap.Get<LocalisationDatabase>().Get(152, "Upload failed"),
                    string.Format(OMap.Get<LocalisationDatabase>().Get(156, "Couldn't upload {0}: {1} size must be less than {2} Megabytes"), FileToUpload.Name, extensionName, fileSize),
                    OMap.Get<LocalisationDatabase>().Get(63, "Ok")
                    );

                if (UploadErrorCallback != null)
                    UploadErrorCallback("error 2 : file too big");

                OMap.Get<LibraryManager>().fileExplorer.RemoveUploadingFile(UploadingFileID);

                yield break;
            }
        }

        // This extension check runs only after the file has been fully read and passed the size
        // check.
        if (!ValidFileExtensions.Contains(FileToUpload.Extension.ToLower()))
        {
            PopupManager.instance.ShowAlertDialog(OMap.Get<LocalisationDatabase>().Get(152, "Upload failed"),
                string.Format(OMap.Get<LocalisationDatabase>().Get(155, "Couldn't upload {0}: Bad file type"), FileToUpload.Name),
                OMap.Get<LocalisationDatabase>().Get(63, "Ok")
            );

            if (UploadErrorCallback != null)
                UploadErrorCallback("error 3 : bad file type");

            OMap.Get<LibraryManager>().fileExplorer.RemoveUploadingFile(UploadingFileID);

            yield break;
        }

        // A null folder id is sent as an empty parent field.
        string currentFolderID = OMap.Get<LibraryManager>().fileExplorer.currentFolder.id ?? string.Empty;        

        CommunicationManager comm = OMap.Get<CommunicationManager>();
        WWWForm form = comm.GetForm();
        
        form.AddField("parent", currentFolderID, Encoding.UTF8);
        form.AddField("projectId", OMap.Get<ProjectManager>().projectID, Encoding.UTF8);        
        form.AddBinaryData("fileupload", localFile.bytes, FileToUpload.Name);

        // Copies the form's own headers, then adds the bearer token, because WWW takes all request
        // headers as one dictionary.
        System.Collections.Generic.Dictionary<string, string> uploadHeaders = new System.Collections.Generic.Dictionary<string, string>();
        foreach (KeyValuePair<string, string> entry in form.headers)
        {
            uploadHeaders.Add(entry.Key, entry.Value);
        }
        uploadHeaders.Add("Authorization", string.Format("Bearer {0}", comm.token.access_token));

        WWW www = new WWW(uploadURL, form.data, uploadHeaders);

        ExplorerButton butt = null;

        // Polls once per frame and looks the button up again each time, so progress shows as soon
        // as the button exists.
        while (!www.isDone)
        {
            butt = OMap.Get<LibraryManager>().fileExplorer.GetExplorerButtonByItemID(UploadingFileID);

            if (butt != null)
            {
                butt.SetProgress(www.uploadProgress);
            }

            yield return new WaitForEndOfFrame();
        }

        if (butt != null)
        {
            butt.SetProgress(www.uploadProgress);
        }
        
        // The uploading placeholder is removed before the response is inspected, on both success
        // and error.
        OMap.Get<LibraryManager>().fileExplorer.RemoveUploadingFile(UploadingFileID);

        Debug.Log("Done uploading. " + www.error + "\n response: " + www.text);

        // A request error shows the error and response body, calls the error callback and destroys
        // this object without changing UploadingFile.
        if (!string.IsNullOrEmpty(www.error))
        {
            PopupManager.instance.ShowAlertDialog(OMap.Get<LocalisationDatabase>().Get(153, "Error uploading file!"),
                OMap.Get<LocalisationDatabase>().Get(154, $"File could not be uploaded because:\n{www.error}\n{www.text}\n\nCheck the file name and extension and try again."),
                OMap.Get<LocalisationDatabase>().Get(63, "Ok")
            );
            UploadErrorCallback(www.error);
            Cleanup();
            yield break;
        }
        // FileStatus must name a DataAsset.StatusType member exactly, or Enum.Parse throws.
        ProjectFile uploadedFileInfo = JsonConvert.DeserializeObject<ProjectFile>(www.text);
        
        UploadingFile.id = uploadedFileInfo.FileId;
        UploadingFile.name = uploadedFileInfo.FileName;
        UploadingFile.assetType = DataAsset.StringToAssetType(uploadedFileInfo.FileType);
        UploadingFile.status = (DataAsset.StatusType)System.Enum.Parse(typeof(DataAsset.StatusType), uploadedFileInfo.FileStatus);

        // Reloads the whole library for the current project after the placeholder asset has been
        // updated.
        OMap.Get<LibraryManager>().DownloadLibrary(OMap.Get<ProjectManager>().projectID);

        if (UploadCompletionCallback != null)
            UploadCompletionCallback(UploadingFile);

        Cleanup();
    }

    /// <summary>
    /// Each uploader is single-use: after success or a request error, its GameObject is destroyed.
    /// </summary>
    void Cleanup()
    {
        Destroy(gameObject);
    }
}
