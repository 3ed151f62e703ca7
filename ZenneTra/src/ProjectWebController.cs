/*
 * Sends the editor's project requests to the web service: list, load, create, save, delete,
 * settings, screenshots, backups, publishing and copying. Each method joins _serviceURL, a
 * serialized path and query parameters into a URL and sends it as an authorized request through
 * the shared CommunicationManager. On completion the caller's optional callback runs first, then a
 * UnityEvent. GetLibrary, GetProject and GetProjectWithJsonFile batch several requests and pass
 * back their downloaders in list order. PublishProject holds its request until ProjectManager has
 * finished saving. Most methods return the Request so the caller can follow its progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ZenneTra;
using ZenneTra.ImageTargetLibrary;
using ZenneTra.Serialization;

public class ProjectWebController : WebControllerBase 
{
	#region Editor
    [SerializeField]
	private string getProjectListURL;
    [SerializeField]
    private string getLibraryURL;
    [SerializeField]
    private string getProjectDataURL;
    [SerializeField]
    private string getProjectURL;
    [SerializeField]
    private string getProjectWithJsonFileURL;
    [SerializeField]
    private string createProjectURL;
    [SerializeField]
    private string createProjectWithJsonFileURL;
    [SerializeField]
    private string deleteProjectURL;
    [SerializeField]
    private string saveProjectURL;
    [SerializeField]
    private string updateProjectSettingsURL;
    [SerializeField]
    private string uploadScreenshotURL;
    [SerializeField]
    private string deleteScreenshotURL;
    [SerializeField]
    private string requestBackupListURL;
    [SerializeField]
    private string requestProjectBackupURL;
    [SerializeField]
    private string publishURL;
    [SerializeField]
    private string unpublishURL;
    [SerializeField]
    private string publishStatusURL;
    [SerializeField]
    private string copyProjectToSelfURL;
    [SerializeField]
    private string copyProjectToAnotherAccountURL;

    #region Custom Events
    [Header("Events")]
    public UnityEvent onGetProjectListComplete;
    public UnityEvent<WWW, WWW> onGetLibraryComplete;
    public UnityEvent onGetProjectComplete;
    public UnityEvent onProjectDeleted;
    public UnityEvent onProjectCreated;
    public UnityEvent onProjecSaved;
    public UnityEvent onProjectSettingsUpdated;
    public UnityEvent onScreenshotUpload;
    public UnityEvent onScreenshotDelete;
    public UnityEvent onBackupListDownloaded;
    public UnityEvent onBackupProjectDownloaded;
    public UnityEvent onProjectPublish;
    public UnityEvent onProjectUnpublish;
    public UnityEvent onProjectPublishStatusRetrieved;
    #endregion
    #endregion Editor

    #region Public Methods
    public void GetProjectList(string userName, Action<WWW> onComplete)
    {
        // userName and the current creatorVersion travel as query parameters. The caller's
        // callback runs before onGetProjectListComplete.
        string url = string.Format("{0}/{1}?userName={2}&creatorVersion={3}", _serviceURL, getProjectListURL, userName, CommunicationManager.creatorVersion);
        _comManager.AuthorizedZenneTraRequest(url,
            (www) =>
            {
                if (onComplete != null)
                    onComplete(www);

                onGetProjectListComplete.Invoke();
            });
	}

    public List<CommunicationManager.Request> GetLibrary(string projectID, Action<WWW, WWW> onComplete)
    {
        // This platform string is sent as the os parameter of the project data request. uVersion
        // is a fixed value.
        string platformID = _comManager.GetWebApiPlatformString();
        
        string urlLibrary = string.Format("{0}/{1}?id={2}", _serviceURL, getLibraryURL, projectID);                                 
        string urlProjectData = string.Format("{0}/{1}?id={2}&os={3}&uVersion=5", _serviceURL, getProjectDataURL, projectID, platformID);                                 

        // The requests carry no callback of their own; the list callback below handles both.
        var requestLibrary = new CommunicationManager.Request(urlLibrary,null,null);
        var requestProjectData = new CommunicationManager.Request(urlProjectData,null,null);

        var requests = new List<CommunicationManager.Request>();      
        requests.Add(requestLibrary);
        requests.Add(requestProjectData);

        _comManager.AuthorizedZenneTraRequestList(requests, 
            (ExecutedRequests) =>
            {
                if (onComplete != null)
                    onComplete(ExecutedRequests[0].requestDownloader, ExecutedRequests[1].requestDownloader);

                if (onGetLibraryComplete != null)
                    onGetLibraryComplete.Invoke(ExecutedRequests[0].requestDownloader, ExecutedRequests[1].requestDownloader);
            });

        // The list is returned so the caller can watch both downloads.
        return requests;
    }

    public List<CommunicationManager.Request> GetProject(string projectID, Action<WWW, WWW, WWW, WWW> onDownloadComplete)
	{
        // Library requests come first, so the positions of the project data and image target
        // requests depend on how many requests DownloadLibrary returns.
        List<CommunicationManager.Request> libraryRequests = OMap.Get<LibraryModule>().libraryManager.DownloadLibrary(projectID);
        CommunicationManager.Request projectDataRequest = new CommunicationManager.Request(string.Format("{0}/{1}?id={2}", _serviceURL, getProjectURL, projectID),null,null);
        CommunicationManager.Request imageTargetRequest = OMap.Get<ImageTargetLibrary>().GetImageTargets(projectID);

        List<CommunicationManager.Request> requests = new List<CommunicationManager.Request>();  
        requests.AddRange(libraryRequests);     // fileLibrary.zip, assetLibrary.zip, preview.zip 
        requests.Add(projectDataRequest);       // project data(Nodes, Edges, Connections)
        requests.Add(imageTargetRequest);       // imageTarget.zip

        OMap.Get<ImageTargetLibrary>().GetImageTargets(projectID);
        return _comManager.AuthorizedZenneTraRequestList(requests, 
            (ExecutedRequests) =>
            {
                if (onDownloadComplete != null)
                    onDownloadComplete(requests[0].requestDownloader, requests[1].requestDownloader, requests[2].requestDownloader, requests[3].requestDownloader);

               	onGetProjectComplete.Invoke();
            });
    }

    public List<CommunicationManager.Request> GetProjectWithJsonFile(string projectID, Action<WWW, WWW, WWW, WWW> onDownloadComplete)
    {
        List<CommunicationManager.Request> libraryRequests = OMap.Get<LibraryModule>().libraryManager.DownloadLibrary(projectID);
        // Same as GetProject apart from this endpoint. The list order, callback indices and event
        // are unchanged.
        CommunicationManager.Request projectDataRequest = new CommunicationManager.Request(string.Format("{0}/{1}?id={2}", _serviceURL, getProjectWithJsonFileURL, projectID),null,null);
        CommunicationManager.Request imageTargetRequest = OMap.Get<ImageTargetLibrary>().GetImageTargets(projectID);

        List<CommunicationManager.Request> requests = new List<CommunicationManager.Request>();  
        requests.AddRange(libraryRequests);     // fileLibrary.zip, assetLibrary.zip, preview.zip 
        requests.Add(projectDataRequest);       // project data(Nodes, Edges, Connections)
        requests.Add(imageTargetRequest);       // imageTarget.zip

        OMap.Get<ImageTargetLibrary>().GetImageTargets(projectID);
        return _comManager.AuthorizedZenneTraRequestList(requests, 
           (ExecutedRequests) =>
            {
                if (onDownloadComplete != null)
                    onDownloadComplete(requests[0].requestDownloader, requests[1].requestDownloader, requests[2].requestDownloader, requests[3].requestDownloader);

                onGetProjectComplete.Invoke();
            });
    }
    
    public CommunicationManager.Request DeleteProject(string projectID, System.Action onComplete)
    {
        // onComplete gets no WWW, so a caller of DeleteProject cannot inspect the server's reply.
        return _comManager.AuthorizedZenneTraRequest(_serviceURL + "/" + deleteProjectURL + "?id=" + projectID,
          (www) =>
          {
              if (onComplete != null)
                  onComplete();

              onProjectDeleted.Invoke();
          });
    }

    public CommunicationManager.Request SaveProject(string projectID, int nodeCount, string data, string viewerExport, bool saveAsBackup, System.Action<WWW> onComplete = null)
    {
        var form = OMap.Get<CommunicationManager>().GetForm();

        // One endpoint serves both cases, and the field name chooses the target. With saveAsBackup
        // true the form holds projectDataBackup, projectdataviewer, nodecount and creatorVersion;
        // with false, projectData replaces the first.
        form.AddField(saveAsBackup ? "projectDataBackup" : "projectData", data);
        form.AddField("projectdataviewer", viewerExport);
        form.AddField("nodecount", nodeCount);
        form.AddField("creatorVersion", LogicModule.inst.nodeLibrary.version);

        return _comManager.AuthorizedZenneTraRequest(_serviceURL + "/" + saveProjectURL + "?id=" + projectID, form,
            (www) =>
            {
                if (onComplete != null)
                    onComplete(www);

                onProjecSaved.Invoke();
            });


    }

    public CommunicationManager.Request UpdateProjectSettings(string projectID, string name, string description, string category, string keywords, System.Action<WWW> onComplete = null)
    {
        var form = _comManager.GetForm();

        // All four fields are always posted, whichever of them changed.
        form.AddField("name", name);
        form.AddField("description", description);
        form.AddField("category", category);
        form.AddField("keywords", keywords);

        return _comManager.AuthorizedZenneTraRequest(_serviceURL + "/" + updateProjectSettingsURL + "?id=" + projectID, form,
            (www) => 
            {
                if(onComplete != null)
                    onComplete(www);

                onProjectSettingsUpdated.Invoke();
            });
    }

    public CommunicationManager.Request UploadScreenshot(EditorSettingsBanner banner, string projectID, int imageIndex, Action<WWW,EditorSettingsBanner> onComplete)
    {
        var form = _comManager.GetForm();

        // The image file is read whole and sent with its width and height, taken from
        // banner.image.
        form.AddBinaryData("fileupload", File.ReadAllBytes(banner.file.FullName), banner.file.Name);
        form.AddField("width", banner.image.width);
        form.AddField("height", banner.image.height);
        form.AddField("projectId", projectID);
        //imageIndex 0 is banner, 1-... screenshot index + 1
        form.AddField("index", imageIndex+1); 

        var headers = new Dictionary<string, string>(form.headers);    //copy the dictionary. store unchanged on headers
        // The bearer token is added to a copy of the form headers, and the copy is passed to the
        // request.
        headers.Add("Authorization", string.Format("Bearer {0}", _comManager.token.access_token));  //bearer token for identifying the user

        var url = string.Format("{0}/{1}", _serviceURL, uploadScreenshotURL);

        return _comManager.AuthorizedZenneTraRequest(url, form, 
            (www) =>
            {
                if (onComplete != null)
                    onComplete(www, banner);

                onScreenshotUpload.Invoke();
            }, headers);
    }

    public CommunicationManager.Request DeleteScreenshot(EditorSettingsBanner banner, string projectID, int imageIndex, Action<WWW,EditorSettingsBanner> onComplete)
    {
        // Uses the same +1 offset as UploadScreenshot, so imageIndex 2 is sent as index 3 and
        // removes the image uploaded with imageIndex 2.
        var url = string.Format("{0}/{1}?id={2}&index={3}", _serviceURL, deleteScreenshotURL, projectID, imageIndex+1);

        return _comManager.AuthorizedZenneTraRequest(url,
          (www) =>
          {
              if (onComplete != null)
                    onComplete(www, banner);

              onScreenshotDelete.Invoke();
          });
    }

    public CommunicationManager.Request CreateProject(string projectName, ProjectType projectType, int templateID,
        Action<WWW, string, ProjectType, int> onComplete)
    {
        WWWForm form = _comManager.GetForm();

        // The owner is the logged-in user from CommunicationManager. The description starts empty
        // and the project type is sent as its integer value.
        form.AddField("username", _comManager.userName);
        form.AddField("name", projectName);
        form.AddField("description", string.Empty);
        form.AddField("type", (int)projectType);
        form.AddField("creatorVersion", LogicModule.inst.nodeLibrary.version);

		// The template id goes in the query string, not in the form.
		string url = string.Format("{0}/{1}?templateId={2}", _serviceURL, createProjectURL, templateID);
        
        return _comManager.AuthorizedZenneTraRequest(url, form, 
            (www) =>
            {
                if (onComplete != null)
                    onComplete(www, projectName, projectType, templateID);

                onProjectCreated.Invoke();

            });
    }

    public CommunicationManager.Request CreateProjectWithJsonFile(string projectName, ProjectType projectType, int templateID,
        Action<WWW, string, ProjectType, int> onComplete)
    {
        // Same fields as CreateProject; only the endpoint path differs.
        WWWForm form = _comManager.GetForm();

        form.AddField("username", _comManager.userName);
        form.AddField("name", projectName);
        form.AddField("description", string.Empty);
        form.AddField("type", (int)projectType);
        form.AddField("creatorVersion", LogicModule.inst.nodeLibrary.version);

        string url = string.Format("{0}/{1}?templateId={2}", _serviceURL, createProjectWithJsonFileURL, templateID);

        return _comManager.AuthorizedZenneTraRequest(url, form,
            (www) =>
            {
                if (onComplete != null)
                    onComplete(www, projectName, projectType, templateID);

                onProjectCreated.Invoke();

            });
    }


    public CommunicationManager.Request RequestBackupList(string projectID, System.Action<WWW> onComplete)
    {
        string url = _serviceURL + "/" + requestBackupListURL + "?id=" + projectID;

        return _comManager.AuthorizedZenneTraRequest(url, 
            (www) =>
            {
                if (onComplete != null)
                    onComplete(www);

                onBackupListDownloaded.Invoke();
            });
    }

    public CommunicationManager.Request RequestBackupFile(ProjectBackup backup, System.Action<WWW> onComplete)
    {
        // A single backup is chosen by its Id, not by project.
        string url = _serviceURL + "/" + requestProjectBackupURL + "?backupid=" + backup.Id;

        return _comManager.AuthorizedZenneTraRequest(url, 
            (www) =>
            {
                if (onComplete != null)
                    onComplete(www);

                onBackupProjectDownloaded.Invoke();
            });
    }

    public CommunicationManager.Request PublishProject(string projectId, string password, bool isPublic, Action<WWW> onComplete)
    {
        // The password is URL-escaped. isPublic is written with bool.ToString, so it reads True or
        // False. The Request is built but not sent here.
        var request = new CommunicationManager.Request(_serviceURL + "/" + publishURL + "?id=" + projectId + "&password=" + WWW.EscapeURL(password) + "&isPublic=" + isPublic,
            null,
            (www) =>
            {
                if (onComplete != null)
                    onComplete(www);

                onProjectPublish.Invoke();
            });

        // The method returns at once, while the request may still be waiting inside the coroutine.
        StartCoroutine(_PublishProjectCoroutine(request));
        return request;
    }


    /// <summary>
    /// Checks ProjectManager.isSaving at each end of frame and sends only once it is false, so
    /// publishing does not overlap a save in progress. If this GameObject is deactivated or
    /// destroyed while waiting, the request is never sent.
    /// </summary>
    IEnumerator _PublishProjectCoroutine(CommunicationManager.Request request)
    {
        while (OMap.Get<ProjectManager>().isSaving == true)
        {
            yield return new WaitForEndOfFrame();
        }

        _comManager.AuthorizedZenneTraRequest(request);
    }


    public CommunicationManager.Request UnpublsihProject(string projectID, Action<WWW> onComplete)
    {
        return _comManager.AuthorizedZenneTraRequest(_serviceURL + "/" + unpublishURL + "?id=" + projectID,
            (www) =>
            {
                if (onComplete != null)
                    onComplete(www);

                onProjectUnpublish.Invoke();
            });
    }

    public CommunicationManager.Request GetProjectPublsihStatus(string projectID, System.Action<WWW> onComplete)
    {
        // The id in the URL comes from ProjectManager's current project, not from the projectID
        // argument.
        return _comManager.AuthorizedZenneTraRequest(_serviceURL + "/" + publishStatusURL + "?id=" + OMap.Get<ProjectManager>().projectID,
            (www) =>
            {
                if (onComplete != null)
                    onComplete(www);

                onProjectPublishStatusRetrieved.Invoke();
            });
    }

    public CommunicationManager.Request CopyProjectToSelf(string projectID, string newProjectName, Action<WWW> onComplete)
    {
        // The new name is URL-escaped. Completion invokes onProjectPublishStatusRetrieved.
        return _comManager.AuthorizedZenneTraRequest(_serviceURL + "/" + copyProjectToSelfURL + "?id=" + projectID + "&newProjectName=" + WWW.EscapeURL (newProjectName),
            (www) =>
            {
                if (onComplete != null)
                    onComplete(www);

                onProjectPublishStatusRetrieved.Invoke();
            });
    }

    public CommunicationManager.Request CopyProjectToAnotherAccount(string projectID, string email, Action<WWW> onComplete)
    {
        // The email is sent as the newOwner parameter. Completion also invokes
        // onProjectPublishStatusRetrieved.
        return _comManager.AuthorizedZenneTraRequest(_serviceURL + "/" + copyProjectToAnotherAccountURL + "?projectid=" + projectID + "&newOwner=" + email,
            (www) =>
            {
                if (onComplete != null)
                    onComplete(www);

                onProjectPublishStatusRetrieved.Invoke();
            });
    }

    #endregion Public Methods

}
