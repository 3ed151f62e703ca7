// Stand-in for Unity's Resources.Load/UnloadUnusedAssets, AssetBundle, TextAsset and AsyncOperation (headless).
// No Resources folder and no Unity asset bundle can be decoded here: Resources.Load gives a blank placeholder of the asked
// type named after the file, and every AssetBundle holds one placeholder GameObject named "model" ("assets/model.prefab"),
// the asset the runtime looks for: a unit cube's mesh and renderer with a plain material, and no collider; a bundle that is a zip with a "settings" entry (how the server stand-in bakes a model's settings
// into its bundle) also holds that text as the TextAsset "settings".
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Resources
    {
        static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();

        // Loading the same path again gives the same object, as in Unity.
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (loaded.TryGetValue((path, systemTypeInstance), out Object known) && known != null) return known;
            return loaded[(path, systemTypeInstance)] = Placeholder(systemTypeInstance, Path.GetFileName(path));
        }

        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();

        internal static Object Placeholder(Type type, string name)
        {
            if (type == typeof(GameObject)) return new GameObject(name);
            Object obj = null;
            // The simplest constructor that accepts blank arguments (e.g. Material(Shader) with no shader).
            foreach (var ctor in type.GetConstructors(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).OrderBy(c => c.GetParameters().Length))
            {
                try { obj = (Object)ctor.Invoke(ctor.GetParameters().Select(p => p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray()); break; }
                catch (TargetInvocationException) { }
            }
            obj.name = name;
            if (!(obj is ScriptableObject)) Engine.RegisterAsset(obj);
            return obj;
        }
    }

    public class AsyncOperation : YieldInstruction { }

    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }

    public class AssetBundle : Object
    {
        const string ModelPath = "assets/model.prefab";
        GameObject model;
        string settings;

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            var bundle = new AssetBundle { name = "Memory" };
            try
            {
                var entry = new ZipArchive(new MemoryStream(binary)).GetEntry("settings");
                if (entry != null) bundle.settings = new StreamReader(entry.Open()).ReadToEnd();
            }
            catch (InvalidDataException) { } // not a zip: a model alone
            return bundle;
        }

        public string[] GetAllAssetNames() => new[] { ModelPath };

        public Object LoadAsset(string name)
        {
            if (name == "settings") return settings == null ? null : new TextAsset(settings) { name = name };
            if (!string.Equals(name, ModelPath, StringComparison.OrdinalIgnoreCase) && !string.Equals(name, "model", StringComparison.OrdinalIgnoreCase)) return null;
            if (model == null)
            {
                model = GameObject.CreatePrimitive(PrimitiveType.Cube);
                model.name = "model";
                DestroyImmediate(model.GetComponent<BoxCollider>());
            }
            return model;
        }

        public Object mainAsset => null;

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects && model != null) Destroy(model);
            model = null;
        }
    }
}
