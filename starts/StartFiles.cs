using System.IO;

// The starts' part of a build: they lay the shipped streaming assets into their data folder, as a Unity build copies StreamingAssets.
static class StartFiles
{
    public static void CopyFolder(string from, string to, bool overwrite)
    {
        foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            string target = Path.Combine(to, Path.GetRelativePath(from, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            if (overwrite || !File.Exists(target)) File.Copy(file, target, true);
        }
    }
}
