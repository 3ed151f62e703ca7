// Stand-in for Unity's Material and Shader (headless: properties kept in dictionaries, nothing compiled or drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> _found = new Dictionary<string, Shader>();

        /// <summary>
        /// Any name gives a shader here, one shared instance per name, where Unity returns null for
        /// a shader it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            if (!_found.TryGetValue(name, out var s)) _found[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        readonly Dictionary<string, Vector4> _vectors = new Dictionary<string, Vector4>();
        readonly Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, Vector2> _scales = new Dictionary<string, Vector2>();
        readonly Dictionary<string, Vector2> _offsets = new Dictionary<string, Vector2>();
        readonly HashSet<string> _keywords = new HashSet<string>();
        int _renderQueue = -1;

        public Shader shader;

        public Material(Shader shader) { this.shader = shader; name = ""; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            _renderQueue = source._renderQueue;
            foreach (var p in source._floats) _floats[p.Key] = p.Value;
            foreach (var p in source._vectors) _vectors[p.Key] = p.Value;
            foreach (var p in source._textures) _textures[p.Key] = p.Value;
            foreach (var p in source._scales) _scales[p.Key] = p.Value;
            foreach (var p in source._offsets) _offsets[p.Key] = p.Value;
            _keywords.UnionWith(source._keywords);
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureScale { get => _scales.TryGetValue("_MainTex", out var v) ? v : Vector2.one; set => SetTextureScale("_MainTex", value); }
        public Vector2 mainTextureOffset { get => _offsets.TryGetValue("_MainTex", out var v) ? v : Vector2.zero; set => SetTextureOffset("_MainTex", value); }

        // Unset, the queue is the shader's; every stand-in shader is an opaque (Geometry, 2000) one.
        public int renderQueue { get => _renderQueue >= 0 ? _renderQueue : 2000; set => _renderQueue = value; }

        /// <summary>
        /// True only for names already set on this material, where Unity asks the shader, so a
        /// shader property never set here reads as missing.
        /// </summary>
        public bool HasProperty(string name) => _floats.ContainsKey(name) || _vectors.ContainsKey(name) || _textures.ContainsKey(name);

        public void SetFloat(string name, float value) => _floats[name] = value;
        public void SetInt(string name, int value) => _floats[name] = value;
        public void SetColor(string name, Color value) => _vectors[name] = new Vector4(value.r, value.g, value.b, value.a);
        public Color GetColor(string name) => _vectors.TryGetValue(name, out var v) ? new Color(v.x, v.y, v.z, v.w) : default;
        public void SetVector(string name, Vector4 value) => _vectors[name] = value;
        public void SetTexture(string name, Texture value) => _textures[name] = value;
        public Texture GetTexture(string name) => _textures.TryGetValue(name, out var t) ? t : null;
        public void SetTextureScale(string name, Vector2 value) => _scales[name] = value;
        public void SetTextureOffset(string name, Vector2 value) => _offsets[name] = value;

        public void EnableKeyword(string keyword) => _keywords.Add(keyword);
        public void DisableKeyword(string keyword) => _keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => _keywords.Contains(keyword);
    }
}
