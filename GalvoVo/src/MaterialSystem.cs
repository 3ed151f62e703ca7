/*
 * Defines serializable material descriptions: a MaterialData names a material and its shader and
 * holds MaterialProperty entries, each carrying a value, its range and type, and the
 * ShaderProperty list it drives. CopyDataFromMaterialData deep-copies one description into
 * another.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using System;

namespace GalvoVo
{
    namespace MaterialSystem
    {
        [Serializable]
        public class MaterialData
        {
            public string Name;
            [FormerlySerializedAs("ShaderID")]
            public string ShaderID;
            public List<MaterialProperty> Properties;
            public void CopyDataFromMaterial(Material material)
            {
            }

            /// <summary>
            /// Replaces this object's fields with a copy of source whose Properties list and each
            /// nested properties list are new instances, so adding or removing entries on either
            /// side leaves the other unchanged. A null source, or a null list inside it, throws.
            /// </summary>
            public void CopyDataFromMaterialData(MaterialData source)
            {
                Name = source.Name;
                ShaderID = source.ShaderID;
                Properties = new List<MaterialProperty>();
                foreach (MaterialProperty prop in source.Properties)
                {
                    MaterialProperty mp = new MaterialProperty();
                    mp.Name = prop.Name;
                    mp.OnValueChange = prop.OnValueChange;
                    mp.Type = prop.Type;
                    mp.MinValue = prop.MinValue;
                    mp.MaxValue = prop.MaxValue;
                    mp.Value = prop.Value;
                    mp.properties = new List<ShaderProperty>();
                    foreach (ShaderProperty sp in prop.properties)
                    {
                        ShaderProperty pp = new ShaderProperty(sp.PropertyName, sp.Type, sp.Value);
                        mp.properties.Add(pp);
                    }
                    Properties.Add(mp);
                }
            }


        }
        [Serializable]
        public class MaterialProperty
        {
            public string Name;
            public MaterialPropertyType Type;
            public float MinValue;
            public float MaxValue;
            public string Value;
            public List<ShaderProperty> properties;
            public string OnValueChange;

            /// <summary>
            /// Unity stores enum fields by their numeric value, so changing these numbers would
            /// reinterpret already serialized types.
            /// </summary>
            public enum MaterialPropertyType
            {
                Float = 0,
                Slider = 1,
                Int = 2,
                Texture = 3,
                Color = 4,
                Bool = 5,
                Invisible = 6
            }
        }
    }
}
