/*
 * Value of a texture slot: an asset id or marker string, plus offset and tiling, stored as JSON in
 * a shader value.
 */
using System;
using UnityEngine;

namespace ModelEditor
{

    [Serializable]
    public class TexturePropertyData
    {
        public string texture;
        public Vector2 offset;
        public Vector2 tiling;
    }
}
