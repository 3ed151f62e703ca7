/*
 * Serializable editable material setting. It has a display name and a type that chooses its editor
 * row, a raw Value, the shader values it drives, and an optional function to run when it is
 * edited.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ModelEditor
{
    [Serializable]
    public class MaterialProperty
    {
        public string Name;
        public MaterialPropertyType Type;
        public float MinValue;
        public float MaxValue;

        public string Value;

        public List<ShaderProperty> properties;
        /// <summary>
        /// Name of a _MaterialFunctions method invoked through SendMessage on edit. When empty, the
        /// edit goes to the first shader value.
        /// </summary>
        public string OnValueChange;

        public enum MaterialPropertyType
        {
            Float, Slider, Int, Texture, Color, Bool, Invisible
        }
    }
}
