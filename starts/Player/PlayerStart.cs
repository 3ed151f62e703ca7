using System;
using System.IO;
using System.Linq;
using UnityEngine;
using GalvoVo;

// The player's start. Unity and the player's scene are not here, so this does the host's part: it creates the
// objects that the scene holds, points AssetManager at the server by its own setting, and runs frames.
// usage: Player <projectId> [serverUrl] [seconds] [logLevel]
public static class PlayerStart
{
    // Creates the player's scene objects; EngineTestUnit opens projectId on the first frame.
    public static PlatformManager Create(string projectId, string serverUrl, string dataFolder, LogLevel logLevel)
    {
        Engine.DataFolder = dataFolder;
        StartFiles.CopyFolder(Path.Combine(AppContext.BaseDirectory, "StreamingAssets"), Application.streamingAssetsPath, true);
        PlayerPrefs.SetString(AssetManager.TYPE_PREFS_KEY, "Custom");
        PlayerPrefs.SetString("CUSTOM_URL", serverUrl);
        PlayerPrefs.SetString("ANALYTICS_URL", serverUrl + "/AnalyticsAPI/");

        GameObject engine = new GameObject("GalvoVo");
        PlatformManager platformManager = engine.AddComponent<PlatformManager>();
        platformManager.debugMode = logLevel;
        engine.AddComponent<GalvoVo.NodeLibrary>();
        new GameObject("AssetManager").AddComponent<AssetManager>();
        new GameObject("PluginsListener").AddComponent<PluginsListener>();

        // The scene's two camera rigs, VR (CameraMasterRift) and AR (CameraMaster), each with its camera on its own object (the camera nodes
        // set the rig's transform and read usedCamera's) and the image effects that the camera widget switches through PostProcessEffectsHandler.
        // The VR rig comes first: CameraUtilities.SetCamera switches it off in AR projects, and GetCamera() and Camera.main take the first active rig.
        GameObject vrRig = CameraRig<CameraMasterRift>();
        GameObject cameraRig = CameraRig<CameraMaster>();
        // The AR camera draws every layer while its rig is on, none while it is off.
        CameraMaster arCamera = cameraRig.GetComponent<CameraMaster>();
        (arCamera.onCullingMask.value, arCamera.offCullingMask.value) = (~0, 0);
        new GameObject("PostProcessEffectsHandler").AddComponent<PostProcessEffectsHandler>().handledCameras = new[] { vrRig.GetComponent<Camera>(), cameraRig.GetComponent<Camera>() };
        // The VR rig's two Vive controllers (SteamVR devices 1 and 2), an Xbox pad and the barcode scanner.
        for (int i = 1; i <= 2; i++)
        {
            GameObject controller = new GameObject("Controller " + i, typeof(SteamVR_TrackedObject), typeof(ControllerObject), typeof(HardcodedControllerBehaviour), typeof(SphereCollider));
            controller.GetComponent<SteamVR_TrackedObject>().index = (SteamVR_TrackedObject.EIndex)i;
            controller.GetComponent<SphereCollider>().radius = 0.05f;
            controller.GetComponent<SphereCollider>().isTrigger = true;
            controller.transform.SetParent(vrRig.transform, false);
            new GameObject("Model").transform.SetParent(controller.transform, false);
        }
        new GameObject("Xbox Controller", typeof(ControllerObject), typeof(Devices.XboxPad));
        PlatformManager.barcodeScannerHandler = new Devices.BarcodeScanner();

        EngineTestUnit testUnit = new GameObject("EngineTestUnit").AddComponent<EngineTestUnit>();
        testUnit.projectIds = new[] { projectId };
        return platformManager;
    }

    static GameObject CameraRig<T>() where T : CameraObject
    {
        GameObject rig = new GameObject(typeof(T).Name, typeof(Camera));
        rig.tag = "MainCamera";
        rig.AddComponent<T>();
        rig.AddComponent<UnityStandardAssets.CinematicEffects.Bloom>().enabled = false;
        rig.AddComponent<UnityStandardAssets.ImageEffects.SunShafts>().enabled = false;
        rig.AddComponent<UnityStandardAssets.CinematicEffects.AmbientOcclusion>().enabled = false;
        rig.AddComponent<UnityStandardAssets.CinematicEffects.AntiAliasing>().enabled = false;
        return rig;
    }

    public static int Main(string[] args)
    {
        if (args.Length < 1)
        {
            System.Console.WriteLine("usage: Player <projectId> [serverUrl] [seconds] [logLevel]");
            return 2;
        }
        string serverUrl = args.Length > 1 ? args[1] : "http://127.0.0.1:5080";
        float seconds = args.Length > 2 ? float.Parse(args[2]) : 3f;
        LogLevel level = args.Length > 3 ? (LogLevel)Enum.Parse(typeof(LogLevel), args[3]) : LogLevel.Engine;

        Create(args[0], serverUrl, Path.Combine(Directory.GetCurrentDirectory(), "PlayerData"), level);
        bool playing = Engine.RunUntil(() => PlatformManager.activityStatus == EngineActivityStatus.Running, 60f);
        System.Console.WriteLine(playing ? "[Player] Project is playing." : "[Player] Project did not start playing.");
        Engine.RunFrames((int)(seconds * 60f));

        foreach (BasicObject obj in UnityEngine.Object.FindObjectsOfType<BasicObject>().Where(o => !o.isPrototype))
        {
            UnityEngine.UI.Text text = obj.GetComponent<UnityEngine.UI.Text>();
            System.Console.WriteLine("[Player] " + obj.GetType().Name + " '" + obj.name + "'" + (text != null ? " text: " + text.text : ""));
        }
        return playing ? 0 : 1;
    }
}
