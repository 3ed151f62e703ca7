/*
 * Describes one shader property as a name, a kind from the nested enum, and a value.
 */
namespace GalvoVo.MaterialSystem
{
    using System;

    [Serializable]
    public class ShaderProperty
    {
        public ShaderPropertyType Type;
        public string PropertyName;
        /// <summary>
        /// Kept as a string for every Type, including the numeric and color kinds.
        /// </summary>
        public string Value;

        public ShaderProperty(string name, ShaderPropertyType type, string value)
        {
            this.PropertyName = name;
            this.Type = type;
            this.Value = value;
        }

        public enum ShaderPropertyType
        {
            Texture,
            Float,
            Int,
            Color,
            ToggleKeyword,
            RenderQueue
        }
    }
}
