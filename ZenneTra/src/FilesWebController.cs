/*
 * Sends the library's file operations to the web service, each URL being the service base followed
 * by one of the serialized endpoint paths. An upload first adds an uploading entry with a fresh
 * GUID to the file explorer, then hands the file to a new FileUploader. Deletions go out together
 * as one authorized request list. Renames and settings saves are single authorized requests whose
 * response is passed to the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using ZenneTra.Library;

public class FilesWebController : WebControllerBase
{
    [SerializeField]
    private string uploadFileURL;
    [SerializeField]
    private string deleteFileURL;
    [SerializeField]
    private string deleteDirectoryURL;
    [SerializeField]
    private string renameFileURL;
    [SerializeField]
    private string saveFileSettingsURL;

    [SerializeField]
    private FileUploader _fileUploaderPrefab;

    public void UploadFiles(List<FileSystemInfo> files, LibraryFolder folder)
    {
        foreach (FileSystemInfo file in files)
        {
            // Directories in the list are skipped; each file is uploaded with no completion or
            // error callback.
            if (file is FileInfo)
            {
                UploadFIle((FileInfo)file, folder, null, null);
            }
        }
    }

    public void UploadFIle(FileInfo file, LibraryFolder folder, Action<DataAsset> onComplete, Action<string> onError)
    {
        // The same GUID goes to the explorer's uploading entry and to the uploader, tying the two
        // together.
        string uploadingFileID = Guid.NewGuid().ToString();
        DataAsset uploadingFile = OMap.Get<LibraryManager>().fileExplorer.AddNewUploadingFile(folder, file.Name, uploadingFileID);

        FileUploader uploader = Instantiate(_fileUploaderPrefab);
        uploader.Setup(file, onComplete, onError, folder, uploadingFileID, uploadingFile);
        // A base of "api" and a path of "upload" give "api/upload".
        uploader.BeginUpload(string.Format("{0}/{1}", _serviceURL, uploadFileURL));
    }

    public void DeleteFilesAndDirectories(HashSet<ExplorerButton> items, Action onComplete)
    {
        List<CommunicationManager.Request> requests = new List<CommunicationManager.Request>();

        foreach (ExplorerButton item in items)
        {
            // An item with an asset is deleted as a file even if it also has folder data; an item
            // with neither adds no request.
            if (item._asset != null)
            {
                requests.Add(new CommunicationManager.Request(string.Format("{0}/{1}?id={2}", _serviceURL, deleteFileURL, item._asset.id), null, null));
            }
            else if (item._folderData != null)
            {
                requests.Add(new CommunicationManager.Request(string.Format("{0}/{1}?id={2}", _serviceURL, deleteDirectoryURL, item._folderData.id), null, null));
            }
        }

        // onComplete runs once for the whole list, and the executed requests are not looked at
        // here.
        _comManager.AuthorizedZenneTraRequestList(requests,
            (executedRequests) =>
            {
                if (onComplete != null)
                    onComplete();
            });
    }

    public void RenameFile(string fileID, string fileName, Action<WWW> onComplete)
    {
        // Only the name is escaped, so spaces or an ampersand in it cannot break the query; "My
        // file&1" becomes "My%20file%261". The ID goes in as given.
        string url = string.Format("{0}/{1}?id={2}&name={3}", _serviceURL, renameFileURL, fileID, Uri.EscapeDataString(fileName));

        _comManager.AuthorizedZenneTraRequest(url,
            (www) =>
            {
                if (onComplete != null)
                    onComplete(www);
            });
    }

    public void SaveFileSettings(string fileID, string settings, Action<WWW> onComplete)
    {
        // The settings travel in the form body, while the file ID travels in the query.
        WWWForm form = _comManager.GetForm();
        form.AddField("settings", settings);

        string url = string.Format("{0}/{1}?id={2}", _serviceURL, saveFileSettingsURL, fileID);

        _comManager.AuthorizedZenneTraRequest(url, form,
            (www) =>
            {
                if (onComplete != null)
                    onComplete(www);
            });
    }
}
