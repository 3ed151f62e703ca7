/*
 * Edits the materials of a 3D model widget. Load clones the model into the preview world, walks
 * the original's renderers to build one MaterialData per distinct material name (from saved data
 * or the first preset), and adds a list row for each. Selecting a row fills the properties panel
 * with that entry's data. Each edit changes the dictionary in place, and NotifyMaterialUpdated
 * pushes the whole set onto the preview clone. Save hands the set to the caller as JSON and
 * closes; Close destroys the clone and closes the owner window.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;
using GalvoVo;

namespace ModelEditor
{
    public class ModelMaterialEditor : MonoBehaviour
    {
        public const string MATERIAL_LOCATION_SPLIT_KEY = "_";
        /// <summary>
        /// Unity's geometry render queue. Materials queued above it start with transparent settings
        /// when defaults are built.
        /// </summary>
        const int RENDER_ORDER_GEOMETRY = 2000;
        
        public ModelEditorWindow Owner;
        
        public List<MaterialPrototype> MaterialPresets;
        
        public RectTransform MaterialsContent;
        public MaterialProperties PropertiesContent;
        public RectTransform MaterialListRoot;
        public ListElement ListHeaderPrefab;
        public ListElement ListElementPrefab;
        
        public _MaterialFunctions MaterialFunctions;

        public RectTransform PreviewArea;
        
        /// <summary>
        /// Maps material key to data. It is filled by Load, read by rows and the properties panel,
        /// and serialised by Save.
        /// </summary>
        private ModelMaterials _modelMaterials;

        private Widget3DModel _targetModel;
        /// <summary>
        /// Clone shown in the preview; every material change is applied to it.
        /// </summary>
        private Widget3DModel _proxyModel;

        /// <summary>
        /// Lower anchor of the list, captured at Start so it can be restored when the properties
        /// panel reopens.
        /// </summary>
        private Vector2 _initialAnchor;

        private ListElement _selectedMaterial;
        private Action<string> _onValueUpdate;

        public ListElement SelectedMaterial
        {
            get
            {
                return _selectedMaterial;
            }
            // Start sets this to null, which reaches NotifyMaterialUpdated and needs _proxyModel.
            // EditModelMaterials calls Load right after creating the editor, before Start runs.
            set
            {
                _selectedMaterial = value;
                var allElements = GetComponentsInChildren<ListElement>();
                foreach (var element in allElements)
                {
                    // Only the row equal to the new value is highlighted; null clears every
                    // highlight.
                    element.DisplaySelected(element == value);
                }

                if (value != null)
                {
                    PropertiesContent.gameObject.SetActive(true);
                    MaterialsContent.anchorMin = _initialAnchor;
                    // The panel receives the dictionary entry itself, so its edits change the data
                    // that Save serialises.
                    PropertiesContent.GenerateProperties(_modelMaterials.materials[_selectedMaterial.materialKey], this);
                }
                else
                {
                    PropertiesContent.gameObject.SetActive(false);
                    // With nothing selected, the list stretches to the bottom and scrolls back to
                    // the top.
                    MaterialsContent.anchorMin = Vector2.zero;

                    MaterialListRoot.anchoredPosition =
                        new Vector2(MaterialListRoot.anchoredPosition.x, 0);
                }
                
                NotifyMaterialUpdated();
            }
        }

        public void NotifyMaterialUpdated()
        {
            // The whole dictionary is sent each time, not only the changed entry.
            _proxyModel.ChangeMaterials(_modelMaterials);
        }
        
        private void Start()
        {
            _initialAnchor = MaterialsContent.anchorMin;
            SelectedMaterial = null;
        }
        
        public void Load(Widget3DModel model, GameObject model3DWorld, Action<string> onValueUpdate, ModelMaterials existingMaterials = null)
        {
            // This runs on the original before cloning, so the clone is made from the model after
            // the call.
            model.destroyVisualColliders();
            
            _targetModel = model;
            _modelMaterials = new ModelMaterials();
            _onValueUpdate = onValueUpdate;
            
            _proxyModel = Instantiate(_targetModel);
            // Parenting keeps the world transform, so position, scale and rotation are reset to
            // local defaults around it.
            _proxyModel.transform.SetParent(model3DWorld.transform);
            _proxyModel.transform.localPosition = Vector3.zero;
            
            var rectTrans = StageManager.instance.propertiesGuiManager.propertiesListParent;
            _proxyModel.Initialize();
            StageManager.instance.propertiesGuiManager.AssignCategories(rectTrans);
            // The clone loads the same model data as the original's "model" property, with the
            // clone's own finish handler.
            _proxyModel.SelectModel(model.GetPropertyInCategory("model", "model").data.mainData, _proxyModel.OnModelFinishedDownloading, null, null);
            
            _proxyModel.transform.localScale = Vector3.one;
            _proxyModel.transform.localEulerAngles = Vector3.zero;
            
            var allChildren = _proxyModel.GetComponentsInChildren<Transform>(true);
            foreach (var child in allChildren)
            {
                // Every child, inactive ones included, takes the preview world's layer.
                child.gameObject.layer = model3DWorld.layer;
            }

            var camera = model3DWorld.GetComponentInChildren<MaterialEditorCamera>();
            camera.Initialize();
            camera.previewArea = PreviewArea;

            var doneKeys = new HashSet<string>();
            // Material keys come from the original model's renderers, not from the clone.
            Renderer[] renderers = model.anchor.GetComponentsInChildren<Renderer>(true);

            for (int i = 0; i < renderers.Length; i++)
            {
                for (int j = 0; j < renderers[i].materials.Length; j++)
                {
                    Material[] mats = renderers[i].sharedMaterials;
                    // Reading renderer.materials gives per-renderer instances whose names gain "
                    // (Instance)". Stripping it keeps keys equal to the plain name, e.g. "Body
                    // (Instance)" becomes "Body", so renderers sharing a material share one key.
                    mats[j].name = mats[j].name.Replace(" (Instance)", string.Empty);
                    renderers[i].sharedMaterials = mats;

                    string matKey = string.Empty;
                    MaterialData materialData = null;

                    if (existingMaterials != null)
                    {
                        matKey = renderers[i].materials[j].name;
                        // With saved data, every key found here must exist in existingMaterials,
                        // or the lookup throws.
                        materialData = existingMaterials.materials[matKey];
                    }
                    else
                    {
                        matKey = renderers[i].materials[j].name;
                        // The first sighting of a name builds default data; later sightings reuse
                        // the entry already added.
                        if (!doneKeys.Contains(renderers[i].materials[j].name))
                        {
                            materialData = _CreateMaterialDataFromMaterial(renderers[i].materials[j]);
                            doneKeys.Add(renderers[i].materials[j].name);
                        }
                        else
                        {
                            materialData = _modelMaterials.materials[renderers[i].materials[j].name];
                        }
                    }

                    // Each distinct key gets exactly one dictionary entry and one list row.
                    if (!_modelMaterials.materials.ContainsKey(matKey))
                    {
                        _modelMaterials.materials.Add(matKey, materialData);

                        var listEntry = Instantiate(ListElementPrefab);
                        listEntry.Owner = this;
                        listEntry.materialKey = matKey;

                        // ChangeName looks up materialKey, which exists because it was added just
                        // above.
                        listEntry.ChangeName(renderers[i].materials[j].name);

                        listEntry.transform.SetParent(MaterialListRoot, false);
                    }
                }
            }
            
            NotifyMaterialUpdated();

        }


        /// <summary>
        /// Builds default data from the first preset only, so MaterialPresets needs at least one
        /// entry. Texture values start as "original", and colour values take the source material's
        /// main colour with alpha.
        /// </summary>
        private MaterialData _CreateMaterialDataFromMaterial(Material material)
        {
            var materialData = new MaterialData();

            materialData.Name = MaterialPresets[0].Data.Name;
            materialData.shaderID = MaterialPresets[0].Data.shaderID;
            materialData.Properties = new List<MaterialProperty>();

            foreach (var preset in MaterialPresets[0].Data.Properties)
            {
                var property = new MaterialProperty();

                property.Name = preset.Name;
                property.OnValueChange = preset.OnValueChange;
                property.Type = preset.Type;
                property.Value = preset.Value;
                property.MinValue = preset.MinValue;
                property.MaxValue = preset.MaxValue;
                property.properties = new List<ShaderProperty>();

                foreach (var pro in preset.properties)
                {
                    var shader = new ShaderProperty(pro.PropertyName, pro.Type, pro.Value);
                    property.properties.Add(shader);

                    if (shader.Type == ShaderProperty.ShaderPropertyType.Texture)
                    {
                        shader.Value = "original";
                    }
                    else if (shader.Type == ShaderProperty.ShaderPropertyType.Color)
                    {
                        var rgb = new RGBColor(material.color);
                        shader.Value = rgb.ToStringWithAlpha();
                    }
                }

                // The name match is exact and case-sensitive here.
                if (property.Name == "Transparent")
                {
                    // Example: a material with queue 3000 exceeds 2000 and gets blended settings;
                    // one with queue 2000 gets opaque settings.
                    if (material.renderQueue > RENDER_ORDER_GEOMETRY)
                    {
                        // Called directly rather than through SendMessage; it replaces the
                        // property's shader list built above.
                        MaterialFunctions.TransparentProperty(new FunctionsData("true", materialData, property));
                    }
                    else
                    {
                        MaterialFunctions.TransparentProperty(new FunctionsData("false", materialData, property));
                    }
                }

                materialData.Properties.Add(property);
            }
            return materialData;
        }

        public void ChangeMaterialType(string materialKey, MaterialData sourceMaterialData)
        {
            var tempData = new MaterialData();
            // A copy is stored, so editing the material never alters the preset it came from.
            tempData.CopyDataFromMaterialData(sourceMaterialData);

            _modelMaterials.materials[materialKey] = tempData;
        }

        public MaterialData GetMaterialData(string materialKey)
        {
            return _modelMaterials.materials[materialKey];
        }

        public void Save()
        {
            // The callback receives the whole key-to-data dictionary as JSON.
            _onValueUpdate(JsonConvert.SerializeObject(_modelMaterials));
            
            Close();
        }

        public void Close()
        {
            // Only the clone is destroyed here; the owner's Close leads to Hide, which removes the
            // window and the preview world.
            Destroy(_proxyModel.gameObject);
            
            Owner.Close();
        }

        public void SelectMaterialEntry(ListElement entry)
        {
            SelectedMaterial = entry;
        }

    }
}
