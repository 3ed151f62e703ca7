/*
 * Holds the session with the server: Initialize registers the manager in OMap and clears any
 * token, and GetMetaData reads the server type and China link flag and then opens the login
 * window. Login posts the credentials for a token that later requests carry as a bearer header.
 * Web controllers send through AuthorizedZenneTraRequest, which starts a WWW and a coroutine that
 * calls the request's callback when the download ends. AuthorizedZenneTraRequestList sends a batch
 * and calls back once every request has finished. Every url passes through _GetUrl, so relative
 * paths resolve against domainName.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using Creator.Localisation;

/// <summary>
/// The editor's link to the server of the chosen region (domainName): the server's metadata, the sign-in that gives the
/// bearer token, and the web controllers' requests, sent with that token. A relative request url is taken from domainName.
/// </summary>
public class CommunicationManager : MonoBehaviour
{
    public const string creatorVersion = "0.001";

    public enum ServerType
    {
        production,
        development
    }

    /// <summary>
    /// A request to the server; requestDownloader is set once it is sent.
    /// </summary>
    public class Request
    {
        public string url;
        public WWWForm form;
        public Action<WWW> callback;
        public Dictionary<string, string> headers;
        /// <summary>
        /// Null until AuthorizedZenneTraRequest starts the download; AuthorizedZenneTraRequestList
        /// uses that to skip requests already sent.
        /// </summary>
        public WWW requestDownloader;

        public Request(string url, WWWForm form, Action<WWW> callback)
        {
            this.url = url;
            this.form = form;
            this.callback = callback;
        }
    }

    [Serializable]
    public class Token
    {
        public string access_token;
        public string token_type;
        /// <summary>
        /// Kept as received; nothing here checks it or renews the token.
        /// </summary>
        public int expires_in;
    }

    [Serializable]
    private class MetaData
    {
        public ServerType serverType;
        public bool overrideLinksForChina;
    }

    [Header("URLS")]
    [SerializeField]
    private string _tokenURL = "token";
    [SerializeField]
    private string _metaDataURL;

    /// <summary>
    /// Base for relative urls; a trailing slash on it is trimmed in _GetUrl.
    /// </summary>
    public string domainName;

    public ServerType serverType;

    public bool overrideLinksForChina;

    public Token token { get; private set; }

    public string userName { get; private set; }

    public void Initialize()
    {
        OMap.Set<CommunicationManager>(this);

        // Cleared here and in Logoff, so requests sent without a session go out with no
        // Authorization header.
        token = null;
        userName = null;
    }

    /// <summary>
    /// Reads the server's metadata, then shows the login window.
    /// </summary>
    public void GetMetaData()
    {
        StartCoroutine(_GetMetaData());
    }

    private IEnumerator _GetMetaData()
    {
        WWW www = new WWW(_GetUrl(_metaDataURL));
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogError("Error getting the server's metadata: " + www.error);
            // The dialog's button calls GetMetaData again, so the editor keeps retrying until the
            // server answers and does not reach login before that.
            PopupManager.instance.ShowAlertDialog(OMap.Get<LocalisationDatabase>().Get(193, "Login error"), OMap.Get<LocalisationDatabase>().Get(194, "Could not reach server. Please check your internet connection"), OMap.Get<LocalisationDatabase>().Get(63, "Ok"), (param) => GetMetaData());
            yield break;
        }

        MetaData metaData = JsonConvert.DeserializeObject<MetaData>(www.text);
        serverType = metaData.serverType;
        overrideLinksForChina = metaData.overrideLinksForChina;

        PopupManager.instance.ShowPopup(LoginWindow.instance);
    }

    public void Login(string username, string password, Action onSuccess, Action<string, string, Dictionary<string, string>> onFail)
    {
        StartCoroutine(_Login(username, password, onSuccess, onFail));
    }

    private IEnumerator _Login(string username, string password, Action onSuccess, Action<string, string, Dictionary<string, string>> onFail)
    {
        WWWForm form = GetForm();
        // The OAuth password grant: the token endpoint gets grant_type, username and password as
        // form fields.
        form.AddField("grant_type", "password");
        form.AddField("username", username);
        form.AddField("password", password);

        WWW www = new WWW(_GetUrl(_tokenURL), form);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            // onFail gets the reply body, the error text and an empty dictionary.
            onFail(www.text, www.error, new Dictionary<string, string>());
            yield break;
        }

        token = JsonConvert.DeserializeObject<Token>(www.text);
        userName = username;
        onSuccess();
    }

    public void Logoff()
    {
        token = null;
        userName = null;

        OMap.Get<ProjectExplorer>().Logoff();
    }

    public WWWForm GetForm()
    {
        return new WWWForm();
    }

    /// <summary>
    /// The platform name the web api serves project data for.
    /// </summary>
    public string GetWebApiPlatformString()
    {
        // The macOS editor and player map to "osx", only the Linux player to "linux", and every
        // other platform, the Linux editor included, to "windows".
        switch (Application.platform)
        {
            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.OSXPlayer:
                return "osx";
            case RuntimePlatform.LinuxPlayer:
                return "linux";
            default:
                return "windows";
        }
    }

    public Request AuthorizedZenneTraRequest(string url, Action<WWW> callback)
    {
        return AuthorizedZenneTraRequest(new Request(url, null, callback));
    }

    public Request AuthorizedZenneTraRequest(string url, WWWForm form, Action<WWW> callback, Dictionary<string, string> headers = null)
    {
        Request request = new Request(url, form, callback);
        request.headers = headers;
        return AuthorizedZenneTraRequest(request);
    }

    /// <summary>
    /// Sends the request with the bearer token; its callback gets the finished download.
    /// </summary>
    public Request AuthorizedZenneTraRequest(Request request)
    {
        // Headers given with the request are copied, so adding Authorization leaves the caller's
        // dictionary as it was; without them the form's headers are used, and a request with
        // neither starts from an empty set.
        Dictionary<string, string> headers = request.headers != null ? new Dictionary<string, string>(request.headers)
            : request.form != null ? request.form.headers : new Dictionary<string, string>();
        if (token != null)
        {
            headers["Authorization"] = string.Format("Bearer {0}", token.access_token);
        }

        // With no form the data is null and WWW sends a GET; with a form it posts the form's
        // bytes.
        request.requestDownloader = new WWW(_GetUrl(request.url), request.form == null ? null : request.form.data, headers);
        StartCoroutine(_WaitForRequest(request));

        return request;
    }

    /// <summary>
    /// Sends the requests not sent yet and calls back once all of them are done.
    /// </summary>
    public List<Request> AuthorizedZenneTraRequestList(List<Request> requests, Action<List<Request>> callback)
    {
        // Requests that already have a downloader are not sent again, so a list may mix sent and
        // unsent ones.
        foreach (Request request in requests)
        {
            if (request.requestDownloader == null)
            {
                AuthorizedZenneTraRequest(request);
            }
        }

        StartCoroutine(_WaitForRequests(requests, callback));
        return requests;
    }

    private IEnumerator _WaitForRequest(Request request)
    {
        yield return request.requestDownloader;

        if (!string.IsNullOrEmpty(request.requestDownloader.error))
        {
            Debug.LogWarning("Request failed: " + request.requestDownloader.url + " " + request.requestDownloader.error);
        }

        if (request.callback != null)
        {
            request.callback(request.requestDownloader);
        }
    }

    private IEnumerator _WaitForRequests(List<Request> requests, Action<List<Request>> callback)
    {
        foreach (Request request in requests)
        {
            // All requests are already running, so waiting on them in order takes about as long as
            // the slowest one.
            yield return request.requestDownloader;
        }

        // the requests' own callbacks run first
        yield return null;

        if (callback != null)
        {
            callback(requests);
        }
    }

    private string _GetUrl(string url)
    {
        // A url holding "://" is used as is; otherwise slashes at the join are trimmed, so a
        // domainName ending in "/" and the path "/token" give domainName without its slash, then
        // "/token", with exactly one slash between.
        return url.Contains("://") ? url : domainName.TrimEnd('/') + "/" + url.TrimStart('/');
    }
}
