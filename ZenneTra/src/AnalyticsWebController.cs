/*
 * Builds form posts for three analytics endpoints, each path an inspector field joined to the
 * controller's _serviceURL and sent through CommunicationManager with the user's token.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Tells the server what a project uses (its distinct nodes and assets, sent on every save) and which headset it was exported for.
/// </summary>
public class AnalyticsWebController : WebControllerBase
{
    #region Editor
    [SerializeField]
    private string usedNodesURL;
    [SerializeField]
    private string usedAssetsURL;
    [SerializeField]
    private string headsetExportURL;
    #endregion Editor

    #region Public Methods
    public CommunicationManager.Request SendUsedUniqueNodes(string projectID, HashSet<string> nodeNames)
    {
        WWWForm form = _comManager.GetForm();
        form.AddField("projectId", projectID);
        // The set goes out as one JSON array in a single field, e.g. {"Delay","Branch"} becomes
        // ["Delay","Branch"]; being a HashSet, it holds no duplicates.
        form.AddField("nodes", JsonConvert.SerializeObject(nodeNames));

        // No callback is given, so a failure only shows as the warning CommunicationManager logs,
        // though the returned Request can still be watched.
        return _comManager.AuthorizedZenneTraRequest(_serviceURL + "/" + usedNodesURL, form, null);
    }

    public CommunicationManager.Request SendUsedAssets(string projectID, HashSet<string> assetIDs)
    {
        WWWForm form = _comManager.GetForm();
        form.AddField("projectId", projectID);
        form.AddField("assets", JsonConvert.SerializeObject(assetIDs));

        return _comManager.AuthorizedZenneTraRequest(_serviceURL + "/" + usedAssetsURL, form, null);
    }

    public CommunicationManager.Request NotifyHeadsetExport(string projectID, string headsetType, Action<WWW> onComplete)
    {
        WWWForm form = _comManager.GetForm();
        form.AddField("projectId", projectID);
        form.AddField("headset", headsetType);

        return _comManager.AuthorizedZenneTraRequest(_serviceURL + "/" + headsetExportURL, form, onComplete);
    }
    #endregion Public Methods
}
