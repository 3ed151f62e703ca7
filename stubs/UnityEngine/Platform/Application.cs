// Stand-in for Unity's Application, RuntimePlatform, NetworkReachability, Network.TestConnection and Caching (headless: paths under Engine.DataFolder, host-set platform).
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        // DataFolder/Data/StreamingAssets and DataFolder/Persistent; created on first use, as a player has them.
        public static string streamingAssetsPath => Folder(Path.Combine(Engine.DataFolder, "Data", "StreamingAssets"));
        public static string persistentDataPath => Folder(Path.Combine(Engine.DataFolder, "Persistent"));
        static string Folder(string path) { Directory.CreateDirectory(path); return path; }

        public static RuntimePlatform platform => hostPlatform;
        public static NetworkReachability internetReachability => hostInternetReachability;
        public static int targetFrameRate { get; set; } = -1;

        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
        public static void Quit() { quitRequested = true; }
        public static void CancelQuit() { quitRequested = false; }

        #region Host
        public static RuntimePlatform hostPlatform = RuntimePlatform.LinuxPlayer;
        public static NetworkReachability hostInternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        // Set by Quit(), cleared by CancelQuit(); the host ends its loop when it sees it.
        public static bool quitRequested;
        #endregion
    }

    public enum ConnectionTesterStatus { Error = -2, Undetermined = -1, PublicIPIsConnectable = 2, LimitedNATPunchthroughPortRestricted = 5 }

    public static class Network
    {
        // No NAT facilitator here: the answer follows Application.internetReachability.
        public static ConnectionTesterStatus TestConnection(bool forceTest) =>
            Application.internetReachability == NetworkReachability.NotReachable ? ConnectionTesterStatus.Error : ConnectionTesterStatus.PublicIPIsConnectable;
    }

    public static class Caching
    {
        // WWW.LoadFromCacheOrDownload keeps no cache here, so there is nothing to clean.
        public static bool CleanCache() => true;
    }
}
