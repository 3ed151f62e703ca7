/*
 * Builds the property panel for one MaterialData. GenerateProperties clears the old rows, then for
 * each property creates the prefab matching its type, seeds it from the first shader value (or
 * from Value for Bool), and wires it to UpdateShaderProperty. Each edit comes back through
 * UpdateShaderProperty, which either runs a named function on a temporary copy of the editor's
 * function object or writes the text into the first shader value. It then asks the editor to
 * reapply materials to the preview. The data passed in is edited in place; the editor passes the
 * entry held in its dictionary.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;
using Object = UnityEngine.Object;
using GalvoVo;

namespace ModelEditor
{
    public class MaterialProperties : MonoBehaviour
    {
        public RectTransform PropertiesRoot;
        
        /// <summary>
        /// The material being edited. Functions receive it so they can change sibling properties.
        /// </summary>
        private MaterialData _materialData;
        private ModelMaterialEditor _materialEditor;
        
        [SerializeField] GameObject _textFieldPrefab;
        [SerializeField] GameObject _texturePrefab;
        [SerializeField] GameObject _colorPrefab;
        [SerializeField] GameObject _togglePrefab;
        [SerializeField] GameObject _sliderPrefab;

        public void GenerateProperties(MaterialData data, ModelMaterialEditor materialEditor)
        {
            _materialData = data;
            _materialEditor = materialEditor;

            _Clear();
            
            foreach (var materialProperty in data.Properties)
            {
                GameObject inputField = null;
                switch (materialProperty.Type)
                {
                    case MaterialProperty.MaterialPropertyType.Texture:
                    
                        TexturePropertyData textureData = null;
                            // "original" and "none" are plain markers rather than JSON, so they
                            // get offset 0,0 and tiling 1,1. Any other value must be
                            // TexturePropertyData JSON.
                            if (materialProperty.properties[0].Value == "original" || materialProperty.properties[0].Value == "none")
                            {
                                textureData = new TexturePropertyData();
                                textureData.texture = materialProperty.properties[0].Value;
                                textureData.offset = Vector2.zero;
                                textureData.tiling = Vector2.one;
                            }
                            else
                            {
                                textureData = JsonConvert.DeserializeObject<TexturePropertyData>(materialProperty.properties[0].Value);
                            }
                        
                        inputField = GameObject.Instantiate(_texturePrefab) as GameObject;
                        // The last argument turns the tiling and offset fields on only for a
                        // property named "main texture" in any case; other texture rows hide them.
                        inputField.GetComponent<TextureProperty>().Initialize(materialProperty, UpdateShaderProperty, textureData, materialProperty.Name.ToLower() == "main texture");

                        break;
                    case MaterialProperty.MaterialPropertyType.Float:
                        inputField = GameObject.Instantiate(_textFieldPrefab) as GameObject;
                        break;
                    case MaterialProperty.MaterialPropertyType.Slider:
                        inputField = GameObject.Instantiate(_sliderPrefab) as GameObject;

                        // The slider is given a fixed 0 to 1 range, and its start is parsed from
                        // the first shader value, which throws on non-numeric text.
                        var defaultValue = float.Parse(materialProperty.properties[0].Value);
                        inputField.GetComponent<SliderProperty>().Initialize(materialProperty, UpdateShaderProperty, 0f, 1f, defaultValue);

                        break;

                    case MaterialProperty.MaterialPropertyType.Color:
                        inputField = GameObject.Instantiate(_colorPrefab) as GameObject;

                        var currentColor = new RGBColor();
                        currentColor.FromStringWithAlpha(materialProperty.properties[0].Value);

                        inputField.GetComponent<ColorProperty>().Initialize(materialProperty, UpdateShaderProperty, currentColor);
                        break;

                    case MaterialProperty.MaterialPropertyType.Bool:
                        inputField = GameObject.Instantiate(_togglePrefab) as GameObject;

                        // Bool rows read the property's own Value, not a shader value; only "true"
                        // in any case starts the toggle checked.
                        bool currentToggle = materialProperty.Value.ToLower() == "true";
                        inputField.GetComponent<BoolProperty>().Initialize(materialProperty.Name, materialProperty, UpdateShaderProperty, currentToggle);
                        break;
                }

                // Types with no case here, such as Int and Invisible, produce no row.
                if (inputField != null)
                {
                    // Passing false keeps the prefab's local layout values instead of preserving
                    // its world position.
                    inputField.transform.SetParent(PropertiesRoot, false);
                }
            }
        }

        private void _Clear()
        {
            // Destroy only takes effect at the end of the frame, so childCount and each index stay
            // valid throughout this loop.
            for (int i = 0; i < PropertiesRoot.childCount; i++)
            {
                Destroy(PropertiesRoot.GetChild(i).gameObject);
            }
        }

        public void UpdateShaderProperty(MaterialProperty property, string propertyValue)
        {
            if(!string.IsNullOrEmpty(property.OnValueChange))
            {
                // A fresh copy of the function object is made for each edit and destroyed
                // afterwards. SendMessage calls the method named by OnValueChange on the copy's
                // GameObject, passing a FunctionsData.
                _MaterialFunctions functions = Instantiate(_materialEditor.MaterialFunctions);
                functions.SendMessage(property.OnValueChange, new FunctionsData(propertyValue, _materialData, property));

                Object.Destroy(functions.gameObject);
            }
            else
            {
                // Without a function, the text goes straight into the first shader value, so the
                // property needs at least one.
                property.properties[0].Value = propertyValue;
            }
            
            // The preview is refreshed after every edit, whichever path was taken.
            _materialEditor.NotifyMaterialUpdated();
        }
    }
}
