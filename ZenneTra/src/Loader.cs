using System;
using UnityEngine;
using GalvoVo;

// The player's loading screen relay: hands the engine's loading progress on as a message (LoaderInfo shows it).
public class Loader : MonoBehaviour
{
    public static Loader instance
    {
        get { return OMap.Get<Loader>(); }
    }

    public event Action<string> LoadingMessage;

    void Start()
    {
        PlatformManager platformManager = OMap.Get<PlatformManager>();
        platformManager.OnEntitiStartedLoading += () => Send("Loading...");
        // Progress arrives as text; a value of 0.5 is shown as "Loading 50%".
        platformManager.OnEntitiLoadingProgress += progress => Send("Loading " + Mathf.RoundToInt(Expressions.StringToFloat(progress) * 100f) + "%");
        // An empty message marks the end of loading.
        platformManager.OnEntitiStartedPlaying += () => Send(string.Empty);
    }

    void Send(string message)
    {
        if (LoadingMessage != null)
        {
            LoadingMessage(message);
        }
    }
}
