// Stand-in for Unity's Screen, Resolution, SystemInfo and TouchScreenKeyboardType (headless: a virtual 1334x750 screen the host may resize).
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1334;
        public static int height { get; private set; } = 750;
        public static bool fullScreen { get; set; }
        public static Resolution[] resolutions => (Resolution[])hostResolutions.Clone();

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }

        #region Host
        // The monitor's modes, smallest first as Unity lists them; the host resizes the screen with SetResolution.
        public static Resolution[] hostResolutions = { new Resolution { width = 1334, height = 750 } };
        #endregion
    }

    public static class SystemInfo
    {
        static string idFolder, id;

        // A stable id kept in Engine.DataFolder/device-id, made on first use.
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (idFolder == Engine.DataFolder) return id;
                string file = Path.Combine(Engine.DataFolder, "device-id");
                if (!File.Exists(file))
                {
                    Directory.CreateDirectory(Engine.DataFolder);
                    File.WriteAllText(file, Guid.NewGuid().ToString("N"));
                }
                idFolder = Engine.DataFolder;
                return id = File.ReadAllText(file).Trim();
            }
        }

        public static string deviceModel => Environment.MachineName;
        public static string operatingSystem => RuntimeInformation.OSDescription + (Environment.Is64BitOperatingSystem ? " 64bit" : "");
    }

    public enum TouchScreenKeyboardType { Default = 0 }
}
