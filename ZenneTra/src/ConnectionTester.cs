/*
 * Tracks whether the internet is reachable by polling Unity's Network.TestConnection, and raises
 * events when that changes. Awake forces a fresh test and Update polls every frame without forcing
 * one. Both paths go through the private overload. It compares the new status with the stored one
 * and fires the lost or available event. It logs the change and then stores the new status.
 */
using System;
using UnityEngine;

public class ConnectionTester : MonoBehaviour 
{
    /// <summary>
    /// Starts true, so the app counts as online until a test reports Error.
    /// </summary>
    private bool _internetAvailable = true;
    private ConnectionTesterStatus _connectionStatus;
    public event Action onInternetConnectionLost;
    public event Action onInternetConnectionAvailable;

    public bool internetAvailable
    {
        get { return _internetAvailable; }
    }

    public ConnectionTesterStatus connectionStatus
    {
        get { return _connectionStatus; }
    }
    
    private void Awake()
    {
        TestConnection();
    }

    private void Update()
    {
        TestConnection(false);
    }

    public void TestConnection()
    {
        TestConnection(true);
    }

    private void TestConnection(bool forceTest)
    {
        ConnectionTesterStatus status = Network.TestConnection(forceTest: forceTest);

        //if only status has changed test whether internet connection is available
        if (status != _connectionStatus && status != ConnectionTesterStatus.Undetermined)
        {
            // Undetermined means a test is still running, so it is skipped. Statuses other than
            // these three fire nothing and leave internetAvailable unchanged. Events are raised
            // before the flag is set, so a handler that reads internetAvailable still sees the
            // previous value.
            switch (status)
            {
                case ConnectionTesterStatus.Error:
                    if (onInternetConnectionLost != null)
                        onInternetConnectionLost();
                    _internetAvailable = false;
                    break;

                case ConnectionTesterStatus.PublicIPIsConnectable:
                case ConnectionTesterStatus.LimitedNATPunchthroughPortRestricted:
                    if (onInternetConnectionAvailable != null)
                        onInternetConnectionAvailable();
                    _internetAvailable = true;
                    break;
            }
         }

        if (status != _connectionStatus)
            Debug.Log(status);
        // Undetermined is stored too. A sequence such as Error, Undetermined, Error therefore
        // raises onInternetConnectionLost twice.
        _connectionStatus = status;
    }
}
