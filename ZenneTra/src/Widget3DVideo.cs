/*
 * Turns a scene object into a video surface whose shape, material and preview image come from a
 * "video" property category. RegisterProperties keeps copies of Unity's built-in quad, cube and
 * sphere meshes, registers the properties and tilts the widget 90 degrees on X. Shape and inverted
 * changes go through _ChangeModel, which swaps the mesh on both the filter and the collider and
 * then refreshes the image. Transparent and stereoscopic changes go through _ChangeMaterial, which
 * picks a material and texture scale from all three flags. Handlers share state by reading each
 * toggle's stored data as the string "true". The preview shows a loading texture, then the video
 * thumbnail, or a default texture chosen by the stereoscopic flag.
 */
using UnityEngine;
using Creator.Localisation;

public class Widget3DVideo : Widget3DObject {

    /// <summary>
    /// Id of the selected video; null when nothing is chosen. _ChangeModel uses it to rerun the
    /// selection after a mesh swap.
    /// </summary>
    private string _textureID;
    private WidgetProperty_Asset _videoProperty;
    /// <summary>
    /// Toggles whose stored values are read by several handlers, which is why they are kept as
    /// fields.
    /// </summary>
    protected WidgetProperty_Toggle _strereoscopicProperty;
    protected WidgetProperty_Toggle _lightEffectiveProperty;
    protected WidgetProperty_Toggle _invertedProeprty;
    protected WidgetProperty_Toggle _transparentProperty;
    protected WidgetProperty_IconList _shapeProperty;

    /// <summary>
    /// Placeholder textures shown when no video is chosen; defaultTex picks between them.
    /// </summary>
    [SerializeField] private Texture2D _defaultTexNormal = null;
    [SerializeField] private Texture2D _defaultTexStereo = null;

    /// <summary>
    /// Filled from temporary primitives in RegisterProperties, so they are null until that has run.
    /// </summary>
    private Mesh _quadModel;
    private Mesh _cubeModel;
    private Mesh _sphereModel;

    /// <summary>
    /// Inverted variants exist only for cube and sphere; the quad uses the same mesh either way.
    /// </summary>
    [SerializeField] private Mesh _invertedCubeModel = null;
    [SerializeField] private Mesh _invertedSphereModel = null;

    /// <summary>
    /// The three materials _ChangeMaterial switches between.
    /// </summary>
    [SerializeField] private Material _unlitTexMaterial = null;
    [SerializeField] private Material _unlitTransparentMaterial = null;
    [SerializeField] private Material _unlitSteroscopic = null;

    [SerializeField] private Sprite _quadShapeSprite = null;
    [SerializeField] private Sprite _cubeShapeSprite = null;
    [SerializeField] private Sprite _sphereShapeSprite = null;

    public Widget3DVideo() {

    }

    public override PropertiesFlags propertiesFlags {
        get {
            return PropertiesFlags.noAnchor;
        }
    }

    public Texture2D defaultTex {
        get {
            // Compares the stereoscopic toggle's stored text case-insensitively with "true"; any
            // other value gives the normal texture.
            return _strereoscopicProperty.data.mainData.ToLower() == "true"? _defaultTexStereo : _defaultTexNormal;
        }
    }

    public override string widgetDefaultName {
        get {
            return "3D "+OMap.Get<LocalisationDatabase>().Get(29, "Video", -1);
        }
    }

    public override void RegisterProperties() {
        base.RegisterProperties();

        //create a temp meshes by creating temp meshFilters
        GameObject tempMeshQuad = GameObject.CreatePrimitive(PrimitiveType.Quad);
        GameObject tempMeshCube = GameObject.CreatePrimitive(PrimitiveType.Cube);
        GameObject tempMeshSphere = GameObject.CreatePrimitive(PrimitiveType.Sphere);

        // MeshFilter.mesh returns an instantiated copy, so these references stay usable after the
        // temporary objects are destroyed below.
        _quadModel = tempMeshQuad.GetComponent<MeshFilter>().mesh;
        _cubeModel = tempMeshCube.GetComponent<MeshFilter>().mesh;
        _sphereModel = tempMeshSphere.GetComponent<MeshFilter>().mesh;

        // DestroyImmediate removes the primitives in the same frame, so they never appear in the
        // scene.
        DestroyImmediate(tempMeshQuad);
        DestroyImmediate(tempMeshCube);
        DestroyImmediate(tempMeshSphere);

        PropertiesCategoryItem videoCategory = _AddPropertyCategory("video", "Video", 29);

        _videoProperty = videoCategory.AddSubItemAsAsset("video", AssetType.Video, OnVideoSelected);
        // An empty label sits between the asset picker and the shape list.
        videoCategory.AddLabelProperty("space1", string.Empty);
        _shapeProperty = videoCategory.AddSubItemAsIconList("primitive type", "Shape", 369, _ChangePrimitiveTypeCallback);
        _transparentProperty = videoCategory.AddSubItemAsToggle("transparent", "Transparent", 373, _OnTransparentChange);
        WidgetProperty_Toggle autoPlayToggle = videoCategory.AddSubItemAsToggle("auto play", "Auto play", 374);
        autoPlayToggle.UpdateValue(false);
        _strereoscopicProperty = videoCategory.AddSubItemAsToggle("stereoscopic", "Stereoscopic", 370, _OnSteroChange);
        _invertedProeprty = videoCategory.AddSubItemAsToggle("inverted", "Inverted", 372, _OnInvertedToggleChanged);

        // All three toggles start at false; _ChangeMaterial and defaultTex later read these stored
        // strings.
        _invertedProeprty.UpdateValue(false);
        _transparentProperty.UpdateValue(false);
        _strereoscopicProperty.UpdateValue(false);

        // Each item carries its PrimitiveType; _ChangePrimitiveTypeCallback deserialises that
        // value from the selected item's data.
        _shapeProperty.AddItem(PrimitiveType.Quad, _quadShapeSprite, "Quad");
        _shapeProperty.AddItem(PrimitiveType.Cube, _cubeShapeSprite, "Cube");
        _shapeProperty.AddItem(PrimitiveType.Sphere, _sphereShapeSprite, "Sphere");

        UpdateVideoAssets();

        // Uses the rotation property from the base category "rotation" to start the surface turned
        // 90 degrees on X.
        WidgetProperty_Vector3 rotProp = (WidgetProperty_Vector3)_GetPropertyCategory("rotation").GetProperty("rotation");
        rotProp.UpdateVector3X(90f, true);
    }

    public override void OnDoubleClick() {
        base.OnDoubleClick();

        // The category and key match those used in RegisterProperties.
        WidgetProperty_Asset videoProperty = (WidgetProperty_Asset)GetPropertyInCategory("video", "video");
        videoProperty.OpenSelectAssetWindow();
    }

    public override void UpdateVideoAssets() {
        base.UpdateVideoAssets();

        _CleanPropertyIfAssetIsNull(_videoProperty);
        // Same refresh as for sounds: while the library is still processing, the stored id is
        // looked up again and pushed back through UpdateValue.
        if (_videoProperty.waitingForAssetProcess) {
           DataAsset asset = OMap.Get<ZenneTra.Library.LibraryManager>().GetAsset(_videoProperty.data.mainData);
           _videoProperty.UpdateValue(asset);
        }
    }

    private void _ChangeModel(PrimitiveType primitiveType) {
        MeshFilter m = anchor.GetComponent<MeshFilter>();
        MeshCollider mc = anchor.GetComponent<MeshCollider>();

        // The inverted flag only affects the cube and the sphere.
        bool invertedVal = _invertedProeprty.data.mainData.ToLower() == "true";
        Mesh newMesh = null;

        // A PrimitiveType not listed here leaves newMesh null, which clears both the filter and
        // the collider.
        switch (primitiveType) {
            case PrimitiveType.Quad:
                newMesh = _quadModel;
                break;
            case PrimitiveType.Cube:
                newMesh = invertedVal? _invertedCubeModel : _cubeModel;
                break;
            case PrimitiveType.Sphere:
                newMesh = invertedVal ? _invertedSphereModel : _sphereModel;
                break;
        }

        m.mesh = newMesh;
        // The collider gets the same mesh, so picking matches the displayed shape.
        mc.sharedMesh = newMesh;

        // After a swap the image is refreshed: if a video id is stored, the selection is rerun
        // through _textureID; otherwise the default texture is applied.
        if(!string.IsNullOrEmpty(_videoProperty.data.mainData)) {
            OnVideoSelected(OMap.Get<ZenneTra.Library.LibraryManager>().GetAsset(_textureID));
        } else
            ChangeImage(defaultTex);
    }

    private void _ChangePrimitiveTypeCallback(object selectedItem) {
        // The selected item is a PropertyData whose mainData holds the serialised PrimitiveType.
        _ChangeModel(ZenneTraSerializer.Deserialize<PrimitiveType>(((ZenneTra.Serialization.PropertyData)selectedItem).mainData));
    }

    private void _OnInvertedToggleChanged(bool inverted) {
        // With no shape stored yet, this returns without touching the mesh. Inversion only swaps
        // the mesh here; the material picks up the inverted flag on the next transparent or
        // stereoscopic change.
        if (string.IsNullOrEmpty(_shapeProperty.data.mainData))
            return;
        PrimitiveType data = ZenneTraSerializer.Deserialize<PrimitiveType>(_shapeProperty.data.mainData);
        _ChangeModel(data);
    }

    private void _OnTransparentChange(bool transparent) {
        // Each handler receives only its own new value, so it reads the other two flags from their
        // property data.
        bool isSteroVision = _strereoscopicProperty.data.mainData.ToLower() == "true";
        bool isInverted = _invertedProeprty.data.mainData.ToLower() == "true";

        _ChangeMaterial(transparent, isSteroVision, isInverted);
    }

    private void _OnSteroChange(bool isStereo) {
        bool transparent = _transparentProperty.data.mainData.ToLower() == "true";
        bool isInverted = _invertedProeprty.data.mainData.ToLower() == "true";

        _ChangeMaterial(transparent, isStereo, isInverted);
    }

    

    private void _ChangeMaterial(bool transparent, bool stereo, bool inverted) {
        // The current texture is captured before the material is replaced, so it can be put back
        // afterwards.
        Texture2D tex = (Texture2D)anchor.GetComponent<MeshRenderer>().material.mainTexture;

        // Inverted takes precedence and always uses the opaque unlit material, ignoring
        // transparency. For example, inverted + stereo + transparent gives _unlitTexMaterial with
        // scale (1, 0.5).
        if (inverted) {
            anchor.GetComponent<MeshRenderer>().material = _unlitTexMaterial;
            if (stereo) {
                // Reading .material after the assignment returns the renderer's own instance, so
                // the scale does not change the shared material asset. A scale of (1, 0.5) shows
                // half of the texture vertically.
                anchor.GetComponent<MeshRenderer>().material.SetTextureScale("_MainTex", new Vector2(1f, 0.5f));
            } else {
                anchor.GetComponent<MeshRenderer>().material.SetTextureScale("_MainTex", new Vector2(1f, 1f));
            }
        }     
        else if (stereo) {
            // When not inverted, transparent stereo uses the dedicated stereo material at full
            // scale, while opaque stereo halves the texture on the plain unlit material.
            if (transparent) {
                anchor.GetComponent<MeshRenderer>().material = _unlitSteroscopic;
                anchor.GetComponent<MeshRenderer>().material.SetTextureScale("_MainTex", Vector2.one);
            } else {
                anchor.GetComponent<MeshRenderer>().material = _unlitTexMaterial;
                anchor.GetComponent<MeshRenderer>().material.SetTextureScale("_MainTex", new Vector2(1f, 0.5f));
            }
        } else {
            if(transparent) {
                anchor.GetComponent<MeshRenderer>().material = _unlitTransparentMaterial;
            } else {
                anchor.GetComponent<MeshRenderer>().material = _unlitTexMaterial;
            }
            anchor.GetComponent<MeshRenderer>().material.SetTextureScale("_MainTex", Vector2.one);
        }

        // The captured texture is restored only when a video id is stored; otherwise the default
        // texture for the current stereo setting is used.
        if (!string.IsNullOrEmpty(_videoProperty.data.mainData)) {
            anchor.GetComponent<MeshRenderer>().material.mainTexture = tex;
        } else {
            anchor.GetComponent<MeshRenderer>().material.mainTexture = defaultTex;
        }
    }

    public void OnVideoSelected(DataAsset val) {
        _textureID = val == null? null : val.id;
        // Shows the loading texture while a video is fetched; with no selection, ChangeImage
        // receives null and falls back to the default.
        ChangeImage(_textureID == null? null : dataManager.loadingMaterial2D);
        var video = (DataManager.VideoData)dataManager.GetAsset(_textureID, gameObject, OnVideoFinishedDownloading);

        // A thumbnail that is already available replaces the loading image at once. For a real
        // selection that is not ready, copying is blocked until OnVideoFinishedDownloading runs.
        if (video != null)
            ChangeImage(video.thumbnail);
        else if(_textureID != null)
            _canBeCopied = false;
    }

    public void OnVideoFinishedDownloading(object asset, object param) {
        // This check is here because the object saved to the live version is slightly defferent then usuall, As it doesn't get selected so OnVideoSelected isn't called.
        try {
            // Reading gameObject on a destroyed component throws, and the catch turns that into an
            // early return so no image is applied to a removed widget.
            if (gameObject == null)
                Debug.LogError("This line should never execute");
        } catch {
            Debug.LogError("Game object has been deleted");
            return;
        }     

        // The delivered asset is cast to VideoData, and its thumbnail becomes the surface texture.
        ChangeImage(((DataManager.VideoData)asset).thumbnail);
        _canBeCopied = true;
    }

    public void ChangeImage(Texture2D tex) {
        if (tex == null) {
            tex = defaultTex;
        }
        anchor.GetComponent<MeshRenderer>().material.mainTexture = tex;
        // The same texture also goes to the first child's renderer, so the anchor needs at least
        // one child with a MeshRenderer.
        anchor.transform.GetChild(0).GetComponent<MeshRenderer>().material.mainTexture = tex;
    }

    public override void DisplayAsSelected() {
        // Every renderer, inactive ones included, gets a faint white outline (alpha 0.15) based on
        // its renderer bounds rather than on colliders.
        foreach (MeshRenderer mr in anchor.GetComponentsInChildren<MeshRenderer>(true)) {
            BoundBoxes_BoundBox boundBox = mr.gameObject.AddComponent<BoundBoxes_BoundBox>();
            boundBox.colliderBased = false;
            boundBox.lineColor = new Color(1, 1, 1, 0.15f);
        }
    }

    public override void DisplayUnselected() {
        // Removes every outline component again, including those on inactive children.
        foreach (BoundBoxes_BoundBox mr in anchor.GetComponentsInChildren<BoundBoxes_BoundBox>(true)) {
            Destroy(mr);
        }
    }

}
