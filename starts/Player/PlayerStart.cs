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
        CopyFolder(Path.Combine(AppContext.BaseDirectory, "StreamingAssets"), Application.streamingAssetsPath);
        PlayerPrefs.SetString(AssetManager.TYPE_PREFS_KEY, "Custom");
        PlayerPrefs.SetString("CUSTOM_URL", serverUrl);

        GameObject engine = new GameObject("GalvoVo");
        PlatformManager platformManager = engine.AddComponent<PlatformManager>();
        platformManager.debugMode = logLevel;
        engine.AddComponent<NodeLibrary>();
        new GameObject("AssetManager").AddComponent<AssetManager>();
        new GameObject("PluginsListener").AddComponent<PluginsListener>();

        GameObject cameraRig = new GameObject("CameraMaster");
        new GameObject("Camera", typeof(Camera)).transform.SetParent(cameraRig.transform, false);
        cameraRig.transform.GetChild(0).tag = "MainCamera";
        cameraRig.AddComponent<CameraMaster>();

        EngineTestUnit testUnit = new GameObject("EngineTestUnit").AddComponent<EngineTestUnit>();
        testUnit.projectIds = new[] { projectId };
        return platformManager;
    }

    static void CopyFolder(string from, string to)
    {
        foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            string target = Path.Combine(to, Path.GetRelativePath(from, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target, true);
        }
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
