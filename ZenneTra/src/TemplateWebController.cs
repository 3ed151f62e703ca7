/*
 * Fetches the list of project templates from the web service.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using ZenneTra;

public class TemplateWebController : WebControllerBase
{
	#region Editor
    [SerializeField]
    private string getAllTemplatesUrl;
    #endregion Editor

    #region Custom Events
    /// <summary>
    /// Raised after the caller's callback, and only when something is subscribed.
    /// </summary>
    public System.Action onGetAllTemplatesComplete;
    #endregion

    #region Public Methods
    public void GetAllTemplates(System.Action<WWW> onComplete)
    {
        // No parameters are sent, so every call asks for the full template list.
        string url = string.Format("{0}/{1}", _serviceURL, getAllTemplatesUrl);

        _comManager.AuthorizedZenneTraRequest(url,
            (www) => 
            {
                if(onComplete != null)
                    onComplete(www);

                if(onGetAllTemplatesComplete != null)
                    onGetAllTemplatesComplete();
            });                  
    }
    #endregion Public Methods
}
