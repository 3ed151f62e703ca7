using System;
using UnityEngine;

namespace GalvoVo
{
    // A material's texture property: the texture asset and its offset and tiling (ModelEditor.TexturePropertyData).
    [Serializable]
    public class TexturePropertyData
    {
        /// <summary>
        /// A reference to the texture asset as a string, not a loaded Texture.
        /// </summary>
        public string texture;
        public Vector2 offset;
        public Vector2 tiling;
    }
}
