/*
 * Sends directory requests for a project's asset library: creating posts a form, while moving and
 * renaming put their arguments in the query string of a request with no body. All three go through
 * CommunicationManager with the user's token and hand the response to onComplete when one is
 * given.
 */
using System;
using UnityEngine;

public class DirectoryWebController : WebControllerBase
{
    [SerializeField]
    private string createDirectoryURL;
    [SerializeField]
    private string moveDirectoryURL;
    [SerializeField]
    private string renameDirectoryURL;

    public void CreateDirectory(string projectID, string parentID, string directoryName, Action<WWW> onComplete)
    {
        WWWForm form = _comManager.GetForm();
        form.AddField("projectId", projectID);
        form.AddField("parentId", parentID);
        form.AddField("name", directoryName);

        string url = string.Format("{0}/{1}", _serviceURL, createDirectoryURL);

        // The wrapper only guards against a null onComplete; the Request that
        // AuthorizedZenneTraRequest returns is dropped, so callers cannot watch it.
        _comManager.AuthorizedZenneTraRequest(url, form,
            (www) =>
            {
                if (onComplete != null)
                    onComplete(www);
            });
    }

    public void MoveDirectory(string directoryID, string newParentID, Action<WWW> onComplete)
    {
        string url = string.Format("{0}/{1}?id={2}&parentId={3}", _serviceURL, moveDirectoryURL, directoryID, newParentID);

        _comManager.AuthorizedZenneTraRequest(url,
            (www) =>
            {
                if (onComplete != null)
                    onComplete(www);
            });
    }

    public void RenameDirectory(string directoryID, string directoryName, Action<WWW> onComplete)
    {
        // Only the name is escaped, so "A & B" travels as "A%20%26%20B" and its ampersand cannot
        // split the query.
        string url = string.Format("{0}/{1}?id={2}&name={3}", _serviceURL, renameDirectoryURL, directoryID, Uri.EscapeDataString(directoryName));

        _comManager.AuthorizedZenneTraRequest(url,
            (www) =>
            {
                if (onComplete != null)
                    onComplete(www);
            });
    }
}
