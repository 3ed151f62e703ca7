/*
 * Sends image target requests to the web service: list, upload, delete, and link a target to a
 * project or unlink it. Each method joins _serviceURL and an inspector-set path into a URL and
 * sends it through the CommunicationManager's authorized request. Its completion callback first
 * calls the caller's onComplete and then one of the controller's Action fields. Callers who need
 * the response read it from the WWW passed to onComplete.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class ImagesWebController : WebControllerBase
{
    [SerializeField]
    private string getImageTargetListURL;
    [SerializeField]
    private string imageTargetUploadURL;
    [SerializeField]
    private string deleteImageTargetURL;
	[SerializeField]
	private string setImageTargetURL;
	[SerializeField]
	private string unsetImageTargetURL;

	public Action onImageTargetListRecieved;
    public Action onImageTargetUploaded;
    public Action onImageTargetDeleted;
	public Action<string> onImageTargetSet;


	/// <summary>
	/// projectID is not sent to the server. It is only handed back to onComplete with the response,
	/// so the caller can tell which project the list belongs to. The Request is returned so the
	/// caller can track it.
	/// </summary>
	public CommunicationManager.Request GetImageTargetList(string userName, string projectID, Action<WWW, string> onComplete)
    {
        string url = string.Format("{0}/{1}?username={2}", _serviceURL, getImageTargetListURL, userName);

		return _comManager.AuthorizedZenneTraRequest(url, 
			(www) => 
			{
                if (onComplete != null)
                    onComplete(www, projectID);

				if(onImageTargetListRecieved != null)
					onImageTargetListRecieved();
			});
    }

    public void UploadImageTarget(FileInfo file, string username, Action<WWW> onComplete)
    {
        WWWForm form = _comManager.GetForm();

        // The whole file is read into memory before anything is sent. A missing or unreadable file
        // throws here, and no request is made.
        form.AddBinaryData("fileupload", File.ReadAllBytes(file.FullName), file.Name);
        form.AddField("username", username);

        var headers = new Dictionary<string, string>(form.headers);    //copy the dictionary. store unchanged on headers
        headers.Add("Authorization", string.Format("Bearer {0}", _comManager.token.access_token));  //bearer token for identifying the user

        string url = string.Format("{0}/{1}", _serviceURL, imageTargetUploadURL);

		_comManager.AuthorizedZenneTraRequest(url,form,
			(www) => 
			{
				if(onComplete != null)
					onComplete(www);

				// After an upload this raises the list-received action, not onImageTargetUploaded.
				if(onImageTargetListRecieved != null)
					onImageTargetListRecieved();
			},headers);
    }

    public void DeleteImageTarget(string imageID, Action<WWW> onComplete)
    {
        string url = string.Format("{0}/{1}?id={2}", _serviceURL, deleteImageTargetURL, imageID);

		_comManager.AuthorizedZenneTraRequest(url,
			(www) => 
			{
				if(onComplete != null)
					onComplete(www);

				if(onImageTargetDeleted != null)
					onImageTargetDeleted();
			});
    }



	/// <summary>
	/// The project id goes in the form body and the target id in the query string.
	/// </summary>
	public void SetImageTarget(string projectID, string imageTargetID, Action<WWW> onComplete)
	{
		var form = _comManager.GetForm();

		form.AddField("projectId", projectID);

		var url = string.Format("{0}/{1}?id={2}", _serviceURL, setImageTargetURL, imageTargetID);

		_comManager.AuthorizedZenneTraRequest(url, form,
			(www) => 
			{
				if(onComplete != null)
					onComplete(www);
				
				if(onImageTargetSet != null)
					onImageTargetSet(imageTargetID);
			});

	}



	public void UnsetImageTarget(string projectID, string imageTargetID, Action<WWW> onComplete)
	{
		
		// No form is sent, and both ids travel in the query. Completion raises onImageTargetSet
		// with the target id, the same action SetImageTarget raises.
		var url = string.Format("{0}/{1}?id={2}&projectid={3}", _serviceURL, unsetImageTargetURL, imageTargetID, projectID);

		_comManager.AuthorizedZenneTraRequest(url, 
			(www) => 
			{
				if(onComplete != null) onComplete(www);

				if(onImageTargetSet != null)
					onImageTargetSet(imageTargetID);
			});

	}
}
