/*
 * Holds the shared CommunicationManager and service base URL for the web controllers.
 */
using UnityEngine;

public class WebControllerBase : MonoBehaviour 
{
    #region Editor
    [SerializeField]
    protected CommunicationManager _comManager;
    [Header("URLS")]
    [SerializeField]
    protected string _serviceURL;
    #endregion Editor
}
