/*
 * Builds and manages a scene widget that shows a downloadable 3D model, with per-material shader
 * overrides, shadow toggles, simple animation playback and an editable physics collider preview.
 * RegisterProperties creates the property UI whose callbacks drive everything else. Selecting an
 * asset goes through SelectModel, which shows a placeholder, then swaps in the real model via
 * ChangeModel, either at once from cache or later through OnModelFinishedDownloading. ChangeModel
 * replaces the anchor object, reapplies any saved material JSON through ChangeMaterials and
 * rebuilds the collider preview. Collider settings live in colliderData and are serialized into a
 * hidden property after every RecalculateColliders or trigger change.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using ZenneTra.Serialization;
using ZenneTra.Library;
using ModelEditor;
using RGBColor = GalvoVo.RGBColor;

/// <summary>
/// The widget's visible content is always the GameObject held in anchor, which ChangeModel destroys
/// and replaces whenever the model changes.
/// </summary>
public class Widget3DModel : Widget3DObject {
	public Sprite colliderNone;
	public Sprite colliderBox;
	public Sprite colliderSphere;
	
	/// <summary>
	/// Preview meshes for the collider shapes; at most one of them exists at a time, and both are
	/// destroyed while the widget is unselected.
	/// </summary>
	private GameObject boxColliderVis;
	private GameObject sphereColliderVis;
	
	/// <summary>
	/// Caller-supplied callback for the current SelectModel request; it is invoked once after the
	/// download completes and then cleared.
	/// </summary>
	protected DataManager.AssetDownloadedCallback downloadedCallback;
	
	/// <summary>
	/// True while the model asset is being fetched; ChangeMaterials and ChangeMaterial do nothing
	/// while it is set.
	/// </summary>
	protected bool _isDownloadingModel = false;
	/// <summary>
	/// Set by SelectModel for a non-empty asset and cleared at the end of ChangeModel, so saved
	/// materials are reapplied only when the real model arrives.
	/// </summary>
	protected bool _isLoadingModel = false;

	protected WidgetProperty_Asset _modelProperty;
	protected string _modelID;
	protected DataAsset _modelDataAsset;
	protected GameObject _modelPrefab;

	private PropertiesCategoryItem physicsCat;
	private WidgetProperty_NoUI colliderProperty;
	private List<WidgetProperty_Base> dynamicColliderProperties = new List<WidgetProperty_Base>();
	
	/// <summary>
	/// Working copy of the collider settings; its JSON form is what gets stored in
	/// colliderProperty.
	/// </summary>
	private DataManager.ColliderData colliderData = new DataManager.ColliderData();

	// FADE MATERIALS FOR THIS WIDGET
	[SerializeField] protected Material _fadeMaterial;
	[SerializeField] protected Material _colliderMaterial;

	#region Widget3DModel
	public Widget3DModel(){
	}

	public override string widgetDefaultName
	{
		get
		{
			// Prefixes "3D " to localisation entry 32, which falls back to " Model" when the entry
			// is missing.
			return "3D " + OMap.Get<Creator.Localisation.LocalisationDatabase>().Get(32, " Model", -1);
		}
	}
	
	public override void RegisterProperties()  {
		base.RegisterProperties();
		
		// Category and item keys such as "model" and "materials" are the ones later looked up with
		// GetPropertyInCategory, so renaming them here breaks those lookups.
		PropertiesCategoryItem cat = _AddPropertyCategory("model", "Model", 32);
		
		_modelProperty = cat.AddSubItemAsAsset("model", AssetType.Model, OnModelSelected);
		// Runs right after the asset property exists so a previously stored asset is pushed into
		// it; RecalculateColliders returns early if this reaches it before colliderProperty is
		// created.
		UpdateModelAssets();
		cat.AddSubItemAsButton("materials", "Select Materials", 386, DisplayMaterialEditor, OnMaterialsChanged);

		PropertiesCategoryItem lightCat = _AddPropertyCategory("light", "Light", 33);
		lightCat.AddSubItemAsToggle("shadow cast", "Cast Shadows", 379, OnCastShadowsChanged);
		lightCat.AddSubItemAsToggle("shadow receive", "Receive Shadows", 380, OnReceiveShadowsChanged);

		// P H Y S I C S ////////////////////////////////////////////////////////////////////////////////////////
		physicsCat = _AddPropertyCategory("physics", "Physics", 402);
		WidgetProperty_Toggle gravityToggle = physicsCat.AddSubItemAsToggle("gravity", "Gravity", 406, null);
		gravityToggle.UpdateValue(false);
		
		WidgetProperty_Toggle kinematicToggle = physicsCat.AddSubItemAsToggle("kinematic", "Movable", 403, null);
		kinematicToggle.UpdateValue(true);
		
		WidgetProperty_Toggle isTriggerToggle = physicsCat.AddSubItemAsToggle("triggerToggle", "Trigger", 405, OnTriggerChanged);
		isTriggerToggle.visibilityValues.AddRange(new string[] {"sphere", "capsule", "box"});
		
		// Must be created before the collider type is set below, because that callback ends in
		// RecalculateColliders, which writes into this property.
		colliderProperty = physicsCat.AddPropertyWithNoUI("colliderData", new DataManager.ColliderData() {size = Vector3.one});
		
		WidgetProperty_IconList colliderTypeProperty = physicsCat.AddSubItemAsIconList("colliderType", "Collider Type", 410, OnColliderTypeChanged);
		colliderTypeProperty.AddItem("none", colliderNone, "None", 417);
		colliderTypeProperty.AddItem("box",  colliderBox, "Box", 415);
		colliderTypeProperty.AddItem("sphere", colliderSphere, "Sphere", 416);
		
		// Each entry in dynamicColliderProperties is shown or hidden by OnColliderTypeChanged,
		// according to whether its visibilityValues contain the chosen type.
		dynamicColliderProperties.Add(isTriggerToggle);
		isTriggerToggle.UpdateValue(false);
		
		// COLLIDER PROPERTIES
		// MASS
		WidgetProperty_TextField massProperty = physicsCat.AddSubItemAsTextField("mass", "Mass", 407, null, UnityEngine.UI.InputField.CharacterValidation.Decimal);
		massProperty.UpdateValue(1f);
		
		// DIMENSIONS
		WidgetProperty_Label dimensionsLabel = physicsCat.AddLabelProperty("dimensions", "Dimensions", 411);
		dimensionsLabel.visibilityValues.AddRange(new string[] {"sphere", "capsule", "box"});
		dynamicColliderProperties.Add(dimensionsLabel);
		
		WidgetProperty_Vector3 boxColliderSize = physicsCat.AddSubItemAsVector3D("colliderDimensions", OnDimensionsChanged);
		boxColliderSize.UpdateValue(Vector3.one);
		boxColliderSize.visibilityValues.Add("box");
		dynamicColliderProperties.Add(boxColliderSize);
		
		// SPHERE PROPERTIES
		WidgetProperty_TextField radiusProperty = physicsCat.AddSubItemAsTextField("colliderRadius", "Radius", 365, OnRadiusChanged, UnityEngine.UI.InputField.CharacterValidation.Decimal);
		radiusProperty.visibilityValues.AddRange(new string[] {"sphere", "capsule"});
		dynamicColliderProperties.Add(radiusProperty);
		// The radius text starts at "1" to match the default sphere preview radius.
		radiusProperty.textField.text = "1";
		
		// Set last so every dynamic property is already registered when visibility is first
		// evaluated; "box" is the default collider type.
		colliderTypeProperty.UpdateValue(new PropertyData("box"));
		///////////////////////////////////////////////////////////////////////////////////////////////
		onOffsetChange += updateColliderOffset;
		
		// P H Y S I C S ////////////////////////////////////////////////////////////////////////////////////////
		
		
}

/// <summary>
/// Called when the offset changes; the position argument is ignored because RecalculateColliders
/// reads the offset back from the preview transform.
/// </summary>
public void updateColliderOffset(Vector3 pos)
{
	RecalculateColliders();
}
	
	public override void OnDoubleClick()
	{
		base.OnDoubleClick();
		
		WidgetProperty_Asset modelProperty = (WidgetProperty_Asset)GetPropertyInCategory("model", "model");
		// Double-clicking the widget opens the asset picker for the model slot directly.
		modelProperty.OpenSelectAssetWindow();
	}
	

	#region UpdateModelAssets
	/// <summary>
	/// Refreshes the model slot after library changes: it first clears the property if its asset is
	/// gone, then looks up the current library record for the stored ID.
	/// </summary>
	public override void UpdateModelAssets(){
		base.UpdateModelAssets();
		
		_CleanPropertyIfAssetIsNull(_modelProperty);
		
		DataAsset modelData = OMap.Get<LibraryManager>().GetAsset(_modelProperty.data.mainData);
		
		// Re-pushes the record when the property is still waiting for processing, or when the held
		// asset was being processed and the library copy is now ready to use.
		if(_modelProperty.waitingForAssetProcess || (_modelDataAsset != null && _modelDataAsset.status == DataAsset.StatusType.beingProcessed && modelData != null && modelData.status == DataAsset.StatusType.readyToUse)){
			_modelProperty.UpdateValue(modelData);
		}
	}
	#endregion
	
	#region GetAnimations
	/// <summary>
	/// Requires an Animation component on the anchor; loop picks WrapMode.Loop, otherwise the clip
	/// plays once.
	/// </summary>
	public void PlayAnimation(string animationName, bool loop = false){
		Animation animation = anchor.GetComponent<Animation>();
		animation.wrapMode = loop? WrapMode.Loop : WrapMode.Once;
		animation.Play(animationName);
	}

	public void StopAnimation() {
		Animation animation = anchor.GetComponent<Animation>();
		animation.Stop();
	}
	
	/// <summary>
	/// Returns null when the anchor has no Animation component, otherwise the name of each clip in
	/// enumeration order; the array is sized from GetClipCount before it is filled.
	/// </summary>
	public string[] GetAnimations(){
		Animation animation = anchor.GetComponent<Animation>();
		if(animation == null){
			return null;
		}
		int count = animation.GetClipCount();
		string[] animationNames = new string[count];
		
		int i = 0;
		foreach(AnimationState animationState in animation){
			animationNames[i++] = animationState.name;
		}
		return animationNames;
	}
	#endregion

	#region DownloadSphere
	/// <summary>
	/// When a different model replaces a non-empty one, the stored material overrides are cleared
	/// without a callback, since they are keyed by the old model's material names.
	/// </summary>
	public void SelectModel(string assetID, DataManager.AssetDownloadedCallback onDoneCallback, DataManager.AssetDownloadingCallback onProgress = null, object param = null){
		if(!string.IsNullOrEmpty(_modelID) && _modelID != assetID) {
			WidgetProperty_Button materialProperty = (WidgetProperty_Button)GetPropertyInCategory("model", "materials");
			materialProperty.UpdateValueNoCallback(string.Empty);
		}

		downloadedCallback = onDoneCallback;
		
		_modelID = assetID;
		
		// An empty ID shows the default cube and returns before the loading flag is set, so no
		// material reapplication happens.
		if(string.IsNullOrEmpty(assetID)){
			ChangeModel(StageManager.instance.cube3DPrefab);
			return;
		}else{
			// Shows the loading placeholder first; UpdateLoadingCubeProgress drives its
			// "_progress" shader value unless the caller supplies its own progress handler.
			ChangeModel(dataManager.loadingObject3D);
		}

		_isLoadingModel = true;

		// GetAsset returns the model data when it is already available; when it returns null,
		// OnModelFinishedDownloading is called later with the asset.
		DataManager.ModelData modelData = (DataManager.ModelData)dataManager.GetAsset(assetID, gameObject, OnModelFinishedDownloading, (onProgress == null ? UpdateLoadingCubeProgress : onProgress), param);

		if(modelData != null) ChangeModel(modelData.modelPrefab);
		else {
			
			_isDownloadingModel = true;
			// The widget cannot be copied until ChangeModel installs the downloaded model and sets
			// this back to true.
			_canBeCopied = false;
		}
	}

	public void OnModelSelected(DataAsset val) {
		_modelDataAsset = val;
		
		// A null selection clears the model, and SelectModel then falls back to the cube.
		string assetId = _modelDataAsset == null ? null : _modelDataAsset.id;
		SelectModel(assetId, null);
	}
	
	public void OnMaterialsChanged(string val) {
		// Empty JSON means no overrides were chosen, so nothing is applied.
		if(string.IsNullOrEmpty(val)) return;
		string assetId = GetPropertyInCategory("model", "model").data.mainData;
		
		// If the ID is not in the Library, don't do the material types
		if(!OMap.Get<LibraryModule>().libraryManager.DoesAssetExistInLibrary(assetId)) {
			// When the model's asset ID is not in the library, the model slot is reset and the
			// materials are not applied.
			GetPropertyInCategory("model", "model").data = default(PropertyData);
			return;
		}
		
		ModelMaterials deserializedMaterials = JsonConvert.DeserializeObject<ModelMaterials>(val);
		ChangeMaterials(deserializedMaterials);
		
		WidgetProperty_Button materialProperty = (WidgetProperty_Button)GetPropertyInCategory("model", "materials");
		((WidgetBase)materialProperty.dataParameter).AddWidgetToHistory();
	}
	
	/// <summary>
	/// Applies a ModelMaterials description to the live model: each material name found on the
	/// anchor's renderers must be a key in modelMaterials.materials, or the dictionary lookup
	/// throws. It stores the JSON in the materials property, then makes one new material per
	/// distinct name with the chosen shader, then sets every shader property on it.
	/// </summary>
	public void ChangeMaterials(ModelMaterials modelMaterials) {
		if (_modelPrefab == null || _isDownloadingModel) {
			return;
		}
		
		destroyVisualColliders();
		
		WidgetProperty_Button materialProperty = (WidgetProperty_Button)GetPropertyInCategory("model", "materials");
		
		materialProperty.UpdateValueNoCallback(JsonConvert.SerializeObject(modelMaterials));
		
		Renderer[] newPrefabRenderers = _modelPrefab.GetComponentsInChildren<Renderer>(true);
		
		// Caches each fully configured material by name, so later slots with the same name reuse
		// that material instead of configuring it again.
		Dictionary<string, Material> createMaterials = new Dictionary<string, Material>();
		
		Renderer[] renderers = anchor.GetComponentsInChildren<Renderer>(true);
		
		Dictionary<string, Material> cloneMaterials = new Dictionary<string, Material>();
		
		// Clone the materials
		for (int rendererIx = 0; rendererIx < renderers.Length; rendererIx++) {
			Material[] rendererMaterials = renderers[rendererIx].materials;
			
			for (int matIx = 0; matIx < rendererMaterials.Length; matIx++) {
				// Renderer.materials returns instanced copies whose names gain " (Instance)";
				// stripping it turns the name back into the key used in modelMaterials.
				string nameStr = rendererMaterials[matIx].name.Replace(" (Instance)", string.Empty);
				
				// Only the first slot carrying a given name is replaced with a new material built
				// from the override's shader.
				if (!cloneMaterials.ContainsKey(nameStr)) {
					rendererMaterials[matIx] = new Material(Shader.Find(modelMaterials.materials[nameStr].shaderID));
					rendererMaterials[matIx].name = nameStr;
					cloneMaterials.Add(nameStr, rendererMaterials[matIx]);
				}
			}
			
			renderers[rendererIx].sharedMaterials = rendererMaterials;
		}
		
		for (int rendererIx = 0; rendererIx < renderers.Length; rendererIx++) {
			Material[] materials = renderers[rendererIx].materials;
			
			for (int matIx = 0; matIx < materials.Length; matIx++) {
				materials[matIx].name = materials[matIx].name.Replace(" (Instance)", string.Empty);
				
				// Inner loops walk every page of properties in the override and apply each value
				// according to its declared type.
				MaterialData materialData = modelMaterials.materials[materials[matIx].name];
				
				if (createMaterials.ContainsKey(materials[matIx].name)) {
					materials[matIx] = createMaterials[materials[matIx].name];
				} else {
					for (int pageIx = 0; pageIx < materialData.Properties.Count; pageIx++) {
						for (int propIx = 0; propIx < materialData.Properties[pageIx].properties.Count; propIx++) {
							ShaderProperty prop = materialData.Properties[pageIx].properties[propIx];
							
							string propertyName = prop.PropertyName;
							string propertyValue = prop.Value;
							ShaderProperty.ShaderPropertyType propType = prop.Type;
							
							switch (propType) {
								case ShaderProperty.ShaderPropertyType.Texture:
									TexturePropertyData texProp = null;
									
									// "original" and "none" are plain markers, so tiling is reset
									// to one and offset to zero; any other value is JSON with a
									// texture ID, offset and tiling.
									if (propertyValue == "original" || propertyValue == "none") {
										texProp = new TexturePropertyData();
										texProp.texture = propertyValue;
										texProp.tiling = Vector2.one;
										
										materials[matIx].SetTextureOffset(propertyName, Vector2.zero);
										materials[matIx].SetTextureScale(propertyName, texProp.tiling);
										
									} else {
										texProp = JsonConvert.DeserializeObject<TexturePropertyData>(propertyValue);
										
										materials[matIx].SetTextureOffset(propertyName, texProp.offset);
										materials[matIx].SetTextureScale(propertyName, texProp.tiling);
									}
									
									// "original" copies the texture from the prefab's renderer and
									// slot at the same indices, which relies on the prefab and the
									// anchor listing renderers in the same order.
									if (texProp.texture == "original" && rendererIx < newPrefabRenderers.Length) {
										if (!newPrefabRenderers[rendererIx].sharedMaterials[matIx].HasProperty(propertyName)) {
											// This continue skips only the current shader property
											// when the prefab's material lacks it.
											continue;
										}
										Texture tex = newPrefabRenderers[rendererIx].sharedMaterials[matIx].GetTexture(propertyName);
										materials[matIx].SetTexture(propertyName, tex);
									} else if (texProp.texture == "none") {
										materials[matIx].SetTexture(propertyName, null);
									} else {
										_UpdateTextureData updateTextureData = new _UpdateTextureData(materials[matIx], propertyName, texProp.texture);
										
										// The texture is applied either right away, when GetAsset
										// returns it, or later through UpdateTextureOnDownload
										// with the same material and property bundled as the
										// parameter.
										object loadedDataAsset = OMap.Get<DataManager>().GetAsset(texProp.texture, gameObject, UpdateTextureOnDownload, null, updateTextureData);
										
										if (loadedDataAsset != null) UpdateTextureOnDownload(loadedDataAsset, updateTextureData);
									}
									
									break;
								case ShaderProperty.ShaderPropertyType.Float:
									materials[matIx].SetFloat(propertyName, float.Parse(propertyValue));
									break;
								case ShaderProperty.ShaderPropertyType.Color:
									RGBColor color = new RGBColor();
									color.FromStringWithAlpha(propertyValue);
									// The colour string is parsed with alpha and written as a raw
									// four-component vector.
									materials[matIx].SetVector(propertyName, new Vector4(color.r, color.g, color.b, color.a));
									break;
								case ShaderProperty.ShaderPropertyType.Int:
									materials[matIx].SetInt(propertyName, int.Parse(propertyValue));
									break;
								case ShaderProperty.ShaderPropertyType.ToggleKeyword:
									if(propertyValue == "true") {
										materials[matIx].EnableKeyword(propertyName);
									} else {
										materials[matIx].DisableKeyword(propertyName);
									}
									break;
								case ShaderProperty.ShaderPropertyType.RenderQueue:
									materials[matIx].renderQueue = int.Parse(propertyValue);
									break;
							}
						}
					}
					
					createMaterials.Add(materials[matIx].name, materials[matIx]);
					
					// The configured material is written into a copy of the renderer's shared
					// array at this slot before the array is assigned back as the renderer's
					// materials.
					Material[] tempArray = renderers[rendererIx].sharedMaterials;
					tempArray[matIx] = materials[matIx];
					tempArray[matIx].name = tempArray[matIx].name;
					renderers[rendererIx].materials = tempArray;
				}
			}

			// After all slots are done, the working array becomes the renderer's shared materials.
			renderers[rendererIx].sharedMaterials = materials;
		}
	}

	/// <summary>
	/// Download callback for material textures; param is always the _UpdateTextureData built in
	/// ChangeMaterials.
	/// </summary>
	private void UpdateTextureOnDownload(object texture, object param) {
		_UpdateTextureData groupData = (_UpdateTextureData)param;
		
		// For "_BumpTex" the downloaded object is not used; a normal-map version is fetched from
		// DataManager by the texture ID instead.
		if (groupData.propertyName != "_BumpTex") {
			groupData.material.SetTexture(groupData.propertyName, (Texture2D)texture);
		} else {
			// We need to convert the normal texture
			Texture2D normalTex = OMap.Get<DataManager>().GetTextureAsBumpMap(groupData.textureID);
			
			groupData.material.SetTexture(groupData.propertyName, normalTex);
		}
		
		// turn the spec gloss map keyword on and off accordingly
		if (groupData.propertyName == "_SpecGlossMap") {
			// The _SPECGLOSSMAP keyword follows whether a texture arrived, so a null texture
			// switches the map off.
			if (texture != null) {
				groupData.material.EnableKeyword("_SPECGLOSSMAP");
			} else {
				groupData.material.DisableKeyword("_SPECGLOSSMAP");
			}
		}
	}
	
	/// <summary>
	/// Remembers which material and shader property a pending texture download belongs to.
	/// </summary>
	private class _UpdateTextureData {
		public Material material;
		public string propertyName;
		public string textureID;
		
		public _UpdateTextureData(Material material, string propertyName, string textureID) {
			this.material = material;
			this.propertyName = propertyName;
			this.textureID = textureID;
		}
	}

	private enum WorkflowMode
	{
	    Specular,
	    Metallic,
	    Dielectric
	}
	
	/// <summary>
	/// Opens the material editor only for a model that is fully loaded and ready in the library,
	/// with no upload or processing pending on the model slot.
	/// </summary>
	public void DisplayMaterialEditor(object val)
	{
		WidgetProperty_Asset modelProperty = (WidgetProperty_Asset)GetPropertyInCategory("model", "model");
		
		if (string.IsNullOrEmpty(_modelID) || _isLoadingModel || _modelDataAsset == null || _modelDataAsset.status != DataAsset.StatusType.readyToUse ||
			modelProperty.waitingForAssetUpload || modelProperty.waitingForAssetProcess)
		{
			return;
		}
		
		ModelEditorWindow currentWindow = PopupManager.instance.CreatePopup<ModelEditorWindow>(true);

		ModelMaterials materials = null;

		WidgetProperty_Button group = (WidgetProperty_Button)val;
		PropertyData groupData = group.data;
		// Existing overrides are passed in when present; otherwise the editor receives null.
		if (!string.IsNullOrEmpty(groupData.mainData)) {
			materials = JsonConvert.DeserializeObject<ModelMaterials>(group.data.mainData);
		}

		// The editor is given the button's UpdateValue, so its result is written back into the
		// materials property.
		currentWindow.EditModelMaterials(this, group.UpdateValue, materials);
	}
	#endregion
	
	#region ChangeModel
	/// <summary>
	/// Only MeshRenderers are changed, so skinned meshes keep their current shadow settings.
	/// </summary>
	void OnCastShadowsChanged(bool isCastingShadows)
	{
		foreach(Renderer r in anchor.GetComponentsInChildren<MeshRenderer>())
		{
			//why is the property called cast shadow and the enum called ShadowCasting. we will never know
			r.shadowCastingMode = isCastingShadows ? UnityEngine.Rendering.ShadowCastingMode.On : UnityEngine.Rendering.ShadowCastingMode.Off;
		}
	}
	
	void OnReceiveShadowsChanged(bool isReceivingShadows)
	{
		foreach(Renderer r in anchor.GetComponentsInChildren<MeshRenderer>())
		{
			r.receiveShadows = isReceivingShadows;
		}
	}
	
	void OnColliderTypeChanged(object type){
		// Selecting the type already in use does nothing, which avoids rebuilding the preview.
		if(colliderData.type == ((PropertyData)type).mainData) return;
		colliderData.type = ((PropertyData)type).mainData;
		
		dynamicColliderProperties.ForEach(p => p.CheckVisibility(colliderData.type));
		
		
		//update3dWidget properties to reflect the change in the collider
		if(colliderData != null)
		{
			WidgetProperty_Base property = physicsCat.GetProperty("colliderRadius");
			// Pushes the stored radius and box size into the fields so they show this type's
			// current values.
			if(property != null) ((WidgetProperty_TextField)property).UpdateValue(colliderData.visRadius.ToString());
			
			property = physicsCat.GetProperty("colliderDimensions");
			if(property != null) ((WidgetProperty_Vector3)property).UpdateValueNoCallback(colliderData.visSize);
		}
		
		RecalculateColliders();
	}
	
	GameObject createBoxCollider()
	{
		// Only the primitive's mesh is kept for display; its physics collider and
		// BoundBoxes_BoundBox are removed and it is drawn with _colliderMaterial.
		GameObject box = GameObject.CreatePrimitive(PrimitiveType.Cube);
		box.name = "VisBoxCollider";
		GameObject.Destroy(box.GetComponent<BoxCollider>());
		GameObject.Destroy(box.GetComponent<BoundBoxes_BoundBox>());
		box.GetComponent<Renderer>().material = _colliderMaterial;
		return box;
	} 
	
	GameObject createSphereCollider()
	{
		GameObject sphere = GameObject.CreatePrimitive(PrimitiveType.Sphere);
		sphere.name = "VisSphereCollider";
		GameObject.Destroy(sphere.GetComponent<SphereCollider>());
		GameObject.Destroy(sphere.GetComponent<BoundBoxes_BoundBox>());
		sphere.GetComponent<Renderer>().material = _colliderMaterial;
		return sphere;
	}

	/// <summary>
	/// DestroyImmediate makes the references test false at once, so RecalculateColliders can tell
	/// right away that a preview must be rebuilt.
	/// </summary>
	public override void destroyVisualColliders(){
		if(boxColliderVis)
			GameObject.DestroyImmediate(boxColliderVis);
		if(sphereColliderVis)
			GameObject.DestroyImmediate(sphereColliderVis);
	}
	
	/// <summary>
	/// Rebuilds the preview for the current collider type, reads the resulting offset and size back
	/// from the preview transform, and stores the serialized data; it does nothing until
	/// colliderProperty exists.
	/// </summary>
	void RecalculateColliders()
	{
		if(colliderProperty == null) return;

		switch (colliderData.type) {
		case "capsule":
		case "none":
			destroyVisualColliders();
			break;
		case "box":
			if(!boxColliderVis) boxColliderVis = createBoxCollider();
			if(sphereColliderVis)
				GameObject.DestroyImmediate(sphereColliderVis);
			
			// The preview is visible only while this widget is selected.
			boxColliderVis.SetActive(OMap.Get<StageManager>().selectedWidget == this);
			BoundsManager.SetColliderPreview(anchor, boxColliderVis, colliderData.visSize);
			
			// Offset and size are recorded before the 1% enlargement, so the stored size excludes
			// it; a size of 2 is stored as 2 and drawn as 2.02.
			colliderData.offset = boxColliderVis.transform.localPosition;
			colliderData.size = boxColliderVis.transform.localScale;
			boxColliderVis.transform.localScale = 
				TransformExtensions.MultiplyVectors( boxColliderVis.transform.localScale, new Vector3(1.01f, 1.01f, 1.01f));
				
			break;
		case "sphere":
			if(!sphereColliderVis) sphereColliderVis = createSphereCollider();
			if(boxColliderVis)
				GameObject.DestroyImmediate(boxColliderVis);
			
			sphereColliderVis.SetActive(OMap.Get<StageManager>().selectedWidget == this);
			BoundsManager.SetColliderPreview(anchor, sphereColliderVis, colliderData.visRadius);
			
			colliderData.offset = sphereColliderVis.transform.localPosition;
			// A unit primitive sphere has diameter 1 at scale 1, so the radius is half the x
			// scale; a scale of 3 gives radius 1.5.
			colliderData.radius = sphereColliderVis.transform.localScale.x * 0.5f;
			break;
		}

		// Every recalculation ends by saving the serialized collider settings into the hidden
		// property.
		colliderProperty.UpdateValue(JsonConvert.SerializeObject(colliderData));
	}
	
	/// <summary>
	/// Picks the renderer with the longest world-bounds diagonal, compared as squared length; ties
	/// keep the earlier one, and it returns null when there are no renderers.
	/// </summary>
	private Renderer GetLargestRenderer(Transform rootObject)
	{
		Renderer r = null;
		
		foreach(var renderer in rootObject.GetComponentsInChildren<Renderer>()) {
			if (r == null) r = renderer;
			else if (renderer.bounds.size.sqrMagnitude > r.bounds.size.sqrMagnitude)
				r = renderer;
		}
		
		return r;
	}
	
	/// <summary>
	/// Same selection as GetLargestRenderer, applied to BoxColliders.
	/// </summary>
	private BoxCollider GetLargestCollider(Transform rootObject)
	{
		BoxCollider r = null;
		
		foreach(var renderer in rootObject.GetComponentsInChildren<BoxCollider>()) {
			if (r == null) r = renderer;
			else if (renderer.bounds.size.sqrMagnitude > r.bounds.size.sqrMagnitude)
				r = renderer;
		}
		
		return r;
	}
	
	void OnTriggerChanged(bool isTrigger)
	{
		colliderData.isTrigger = isTrigger;
		// Changing the trigger flag is saved directly, without rebuilding the preview.
		colliderProperty.UpdateValue(JsonConvert.SerializeObject(colliderData));
	}
	
	void OnDimensionsChanged(Vector3 dimensions)
	{
		colliderData.visSize = dimensions;
		RecalculateColliders();
	}
	
	void OnRadiusChanged(string radiusString, object o)
	{
		float r;
		// Text that does not parse keeps the previous radius, but the preview is still
		// recalculated.
		if(float.TryParse(radiusString, out r))
		{
			colliderData.visRadius = r;
		}
		RecalculateColliders();
	}
	
	/// <summary>
	/// Changes only the y component of the stored size, leaving x and z as they were.
	/// </summary>
	void OnLengthChanged(string lengthString, object o)
	{
		float l;
		if(float.TryParse(lengthString, out l))
		{
			colliderData.visSize = new Vector3(colliderData.visSize.x, l, colliderData.visSize.z);
		}
		RecalculateColliders();
	}

	#endregion
	/// <summary>
	/// Runs when a model download finishes; if the widget's object has been deleted, it logs and
	/// returns without touching any state.
	/// </summary>
	public void OnModelFinishedDownloading(object asset, object param) {
		try {
			// Causes an exception if the model has been deleted
			if(gameObject == null)
				Debug.LogError("This line should never execute");
		} catch {
			Debug.LogError("Game object has been deleted");
			return;
		}

		// Cleared before ChangeModel so that ChangeMaterials, reached through the loading flag, is
		// allowed to apply the saved materials.
		_isDownloadingModel = false;

		
		ChangeModel(((DataManager.ModelData)asset).modelPrefab);

		if (downloadedCallback != null) {
			downloadedCallback(asset, param);
			downloadedCallback = null;
		}
	}

	/// <summary>
	/// Swaps the material on every renderer under this widget while keeping each renderer's
	/// previous main texture.
	/// </summary>
	public void ChangeMaterial(Material mat) {
		if(_isDownloadingModel || _modelID == string.Empty)
			return;
		
		Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
		for(int ix = 0; ix < renderers.Length; ix++) {
			Texture mainTexture = renderers[ix].material.mainTexture;
			renderers[ix].material = mat;
			renderers[ix].material.mainTexture = mainTexture;
		}
	}

	public void UpdateLoadingCubeProgress(float percent, object param) {
		// The anchor is the loading placeholder at this point, so only its own renderer receives
		// the progress value.
		if(anchor.GetComponent<Renderer>() != null) 
			anchor.GetComponent<Renderer>().material.SetFloat("_progress", percent);
	}

	public void ChangeModel(GameObject newModelPrefab) {
		_modelPrefab = newModelPrefab;
		
		// A null prefab gives an empty GameObject, so anchor is never left null.
		GameObject newModel = newModelPrefab == null ? new GameObject() : null;
		if (newModelPrefab != null) {
			newModel = GameObject.Instantiate(newModelPrefab) as GameObject;
			

			
			// Animations are stopped, rewound and kept from autoplaying so a model starts in its
			// rest pose.
			if(newModel.GetComponent<Animation>() != null) {
				newModel.GetComponent<Animation>().Stop();
				newModel.GetComponent<Animation>().Rewind();
			}
		
			foreach(Renderer r in newModel.GetComponentsInChildren<Renderer>(true))
			{
				// Each renderer gets a trigger BoxCollider, which gives the model hit areas
				// without physical collision.
				BoxCollider boxTrigger = r.gameObject.AddComponent<BoxCollider>();
				boxTrigger.isTrigger = true;
			}
			
			_FixModelRenderers(newModel);
			SkinnedMeshRenderer[] skinnedRenderers = newModel.GetComponentsInChildren<SkinnedMeshRenderer>(true);
			// updateWhenOffscreen is turned on while the trigger box is added and turned off again
			// afterwards.
			foreach (SkinnedMeshRenderer r in skinnedRenderers){
				r.updateWhenOffscreen = true;
				BoxCollider collider = r.gameObject.AddComponent<BoxCollider>();
				collider.isTrigger = true;

				r.updateWhenOffscreen = false;
			}
			
			foreach(Animation a in newModel.GetComponentsInChildren<Animation>(true)){
				a.playAutomatically = false;
			}
			
			// The new model takes over the old anchor's local position, rotation and scale before
			// the old anchor is destroyed.
			newModel.transform.parent = transform;
			newModel.transform.localPosition = anchor.transform.localPosition;
			newModel.transform.localRotation = anchor.transform.localRotation;
			newModel.transform.localScale = anchor.transform.localScale;
		}
	
		Destroy(anchor);
		anchor = newModel;
		anchor.SetActive(isVisibleLocaly);
		_canBeCopied = true;

		// Change materials if we just load a model
		if(_isLoadingModel) {
			WidgetProperty_Base materialProperty = GetPropertyInCategory("model", "materials");

			PropertyData materialData = materialProperty.data;
			if(!string.IsNullOrEmpty(materialData.mainData)) {
				ChangeMaterials(JsonConvert.DeserializeObject<ModelMaterials>(materialProperty.data.mainData));
			}
		}
		
		// The collider preview is rebuilt for the new anchor, and the loading flag is cleared only
		// after that.
		RecalculateColliders();
		_isLoadingModel = false;

        // A selected widget is redrawn as selected so its collider preview shows at once.
        if(StageManager.instance.selectedWidget == this)
            DisplayAsSelected();

	}
	
	/// <summary>
	/// Reassigns each material's shader by looking up its name, and replaces every material that
	/// has an alpha-blend or premultiply keyword with a copy of _fadeMaterial that carries over its
	/// main texture, colour, normal map, emission map and name.
	/// </summary>
	void _FixModelRenderers(GameObject modelGameObject) {
		Renderer[] renderers = modelGameObject.GetComponentsInChildren<Renderer>(true);
		
		for (int rendererIx = 0; rendererIx < renderers.Length; rendererIx++) {
			Material[] rendererMaterials = renderers[rendererIx].materials;
			
			for( int matIx = 0; matIx < rendererMaterials.Length; matIx++) {
				Material m = rendererMaterials[matIx];
				m.shader = Shader.Find(m.shader.name);
				
				if(m.IsKeywordEnabled("_ALPHAPREMULTIPLY_ON") || m.IsKeywordEnabled("_ALPHABLEND_ON")) {
					Material fakeFadingMaterial = new Material(_fadeMaterial);
					fakeFadingMaterial.mainTexture = m.mainTexture;
					fakeFadingMaterial.color = m.color;
					fakeFadingMaterial.SetTexture("_BumpMap", m.GetTexture("_BumpMap"));
					fakeFadingMaterial.SetTexture("_EmissionMap", m.GetTexture("_EmissionMap"));
					fakeFadingMaterial.name = m.name;
					rendererMaterials[matIx] = fakeFadingMaterial;
				}
			}
			
			renderers[rendererIx].materials = rendererMaterials;
		}
	}

	/// <summary>
	/// True when the brightest colour channel is above 0.1/255.
	/// </summary>
	static bool ShouldEmissionBeEnabled (Color color) {
		return color.maxColorComponent > (0.1f / 255f);
	}
	
	static void SetKeyword (Material m, string keyword, bool state) {
		if (state)
			m.EnableKeyword (keyword);
		else
			m.DisableKeyword (keyword);
	}
	
	/// <summary>
	/// Selecting the widget rebuilds the collider preview, which turns it visible because this
	/// widget is now the selected one.
	/// </summary>
	public override void DisplayAsSelected()
	{
		RecalculateColliders();
	}
	
	/// <summary>
	/// Preview objects exist only while the widget is selected; RecalculateColliders recreates them
	/// the next time it is selected.
	/// </summary>
	public override void DisplayUnselected()
	{
		destroyVisualColliders();
		
	}
}
	#endregion
