using System.IO;
using UnityEngine;
using Newtonsoft.Json;
using ZenneTra.Logic;

// Where the Creator keeps its local files (the node library under the streaming assets, saved flows) and how it writes them.
public static class FileUtility
{
    public const string nodeLibraryFile = "NodeLibrary";
    public const string nodeLibraryFileExtention = ".nib";
    public const string flowFileExtention = ".flow";

    public static string nodeFilePath
    {
        // The node library is read from a versioned folder under StreamingAssets, while flows are
        // saved under persistentDataPath.
        get { return Application.streamingAssetsPath + "/Libraries/0.001/"; }
    }

    public static string flowFilePath
    {
        get { return Application.persistentDataPath + "/Flows/"; }
    }

    public static void SaveFile(string path, object data)
    {
        // The folder is created first because WriteAllText fails when it is missing. An existing
        // file is overwritten.
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, ZenneTraSerializer.Serialize(data));
    }

    public static string GetFlowData(FlowData flow)
    {
        return ZenneTraSerializer.Serialize(flow);
    }
}
