// Stand-in for TextMesh Pro's old TMPro API (TextMeshPro, TextContainer, TextMeshProFont) (headless: plain component state; the text's mesh is a flat quad, a tenth of the font size per line high and half that per character wide, so that its bounds can be read).
using System.Linq;
using UnityEngine;

namespace TMPro
{
    public enum FontStyles { Normal }
    public enum TextAlignmentOptions { TopLeft }
    public enum TextOverflowModes { Overflow }
    public enum TextureMappingOptions { Character }

    public class TextMeshProFont : ScriptableObject { }

    public class TextContainer : MonoBehaviour
    {
        public float width { get; set; }
        public float height { get; set; }
        public Vector2 size { get => new Vector2(width, height); set { width = value.x; height = value.y; } }
    }

    [RequireComponent(typeof(MeshRenderer)), RequireComponent(typeof(MeshFilter))]
    public class TextMeshPro : MonoBehaviour
    {
        string _text = "";
        float _fontSize = 36f;

        public TextMeshProFont font;
        public FontStyles fontStyle;
        public Color color = Color.white;
        public bool enableVertexGradient, overrideColorTags, enableAutoSizing, enableWordWrapping, enableKerning, extraPadding;
        public float characterSpacing, lineSpacing, paragraphSpacing;
        public TextAlignmentOptions alignment;
        public TextOverflowModes OverflowMode;
        public TextureMappingOptions horizontalMapping, verticalMapping;

        public string text { get => _text; set { _text = value ?? ""; ForceMeshUpdate(); } }
        public float fontSize { get => _fontSize; set { _fontSize = value; ForceMeshUpdate(); } }

        // Top-left aligned: the text runs right and down from the object's origin.
        public void ForceMeshUpdate()
        {
            var filter = GetComponent<MeshFilter>();
            if (filter.mesh == null) filter.mesh = new Mesh { name = "TextMeshPro Mesh" };
            string[] lines = _text.Split('\n');
            float lineHeight = _fontSize / 10f;
            float w = lines.Max(l => l.Length) * lineHeight * 0.5f, h = _text.Length == 0 ? 0f : lines.Length * lineHeight;
            filter.mesh.vertices = new[] { Vector3.zero, new Vector3(w, 0f, 0f), new Vector3(0f, -h, 0f), new Vector3(w, -h, 0f) };
        }
    }
}
