using System;
using UnityEngine;

public class ConnectionTester : MonoBehaviour 
{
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
        TestConnection();
    }

    public void TestConnection()
    {
        ConnectionTesterStatus status = Network.TestConnection(forceTest: true);

        //if only status has changed test whether internet connection is available
        if (status != _connectionStatus && status != ConnectionTesterStatus.Undetermined)
        {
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

        _connectionStatus = status;
        Debug.Log(status);
    }
}
