/*
 * Provides a 3D image widget that maps an image asset onto a quad, cube or sphere mesh on its
 * anchor. It offers lit, unlit and inverted material variants and a stereoscopic option.
 * RegisterProperties captures Unity's built-in primitive meshes, builds the image category and
 * sets a 90-degree X rotation. The shape, inverted, light and stereo callbacks go through
 * _ChangeModel and _ChangeMaterial, which read the other toggles' stored string values, so all the
 * properties must exist before any callback fires. Images load through dataManager: an immediate
 * texture is shown, otherwise the widget stays not copyable until OnImageFinishedDownloading
 * arrives. defaultTex is used whenever no image is set.
 */
using UnityEngine;

public class Widget3DImage : Widget3DObject
{
    /// <summary>
    /// This is the id of the last selected image asset. _ChangeModel reloads it from the library
    /// after swapping the mesh.
    /// </summary>
    private string          _textureID;

    protected WidgetProperty_Asset   _imageProperty;
    protected WidgetProperty_Toggle  _strereoscopicProperty;
    protected WidgetProperty_Toggle  _lightEffectiveProperty;
    protected WidgetProperty_Toggle  _invertedProeprty;
    protected WidgetProperty_IconList _shapeProperty;

    /// <summary>
    /// These are the fallback textures; defaultTex picks one according to the stereoscopic toggle.
    /// </summary>
    [SerializeField] Texture2D _defaultTexNormal;
    [SerializeField] Texture2D _defaultTexStereo;

    // Not serialized; taken at runtime from Unity's built-in primitives
    Mesh _quadModel;
    Mesh _cubeModel;
    Mesh _sphereModel;
    /// <summary>
    /// The inverted meshes replace the cube and sphere while the inverted toggle is on; the quad
    /// has no inverted variant.
    /// </summary>
    [SerializeField] Mesh _invertedCubeModel;
    [SerializeField] Mesh _invertedSphereModel;

    /// <summary>
    /// _ChangeMaterial uses _unlitMaterial whenever inverted is on. Otherwise it uses _litMaterial
    /// or _unlitMaterialTransparent, depending on the light toggle.
    /// </summary>
    [SerializeField] Material _litMaterial;
    [SerializeField] Material _unlitMaterial;
    [SerializeField] Material _unlitMaterialTransparent;

    [SerializeField] Sprite _quadShapeSprite;
    [SerializeField] Sprite _cubeShapeSprite;
    [SerializeField] Sprite _sphereShapeSprite;

    /// <summary>
    /// The stored toggle string is lower-cased before comparing with "true", so "True" also selects
    /// the stereo texture.
    /// </summary>
    public Texture2D defaultTex { get { return _strereoscopicProperty.data.mainData.ToLower () == "true" ? _defaultTexStereo : _defaultTexNormal; } }
    public override PropertiesFlags propertiesFlags { get { return PropertiesFlags.noAnchor; } }
    public override string widgetDefaultName { get { return "3D " + OMap.Get<Creator.Localisation.LocalisationDatabase> ().Get ( 28, "Image" ); } }

    #region RegisterProperties
    public override void RegisterProperties()
    {
        base.RegisterProperties ();

        // Temporary primitives are created only to take their meshes and are destroyed right away.
        // Only the meshes are kept in the fields.
        GameObject quad = GameObject.CreatePrimitive ( PrimitiveType.Quad );
        GameObject cube = GameObject.CreatePrimitive ( PrimitiveType.Cube );
        GameObject sphere = GameObject.CreatePrimitive ( PrimitiveType.Sphere );

        _quadModel = quad.GetComponent<MeshFilter> ().mesh;
        _cubeModel = cube.GetComponent<MeshFilter> ().mesh;
        _sphereModel = sphere.GetComponent<MeshFilter> ().mesh;

        DestroyImmediate ( quad );
        DestroyImmediate ( cube );
        DestroyImmediate ( sphere );

        PropertiesCategoryItem imageProperties = _AddPropertyCategory ( "image", "Image", 28 );

        _imageProperty = imageProperties.AddSubItemAsAsset ( "image", AssetType.Image, OnImageSelected );

        imageProperties.AddLabelProperty ( "space1", string.Empty );

        _shapeProperty = imageProperties.AddSubItemAsIconList ( "primitive type", "Shape", 369, _ChangePrimitiveTypeCallback );
        _strereoscopicProperty = imageProperties.AddSubItemAsToggle ( "stereoscopic", "Stereoscopic", 370, _OnStereoChanged );
        _lightEffectiveProperty = imageProperties.AddSubItemAsToggle ( "light effective", "Affected by light", 371, _OnLightEffectiveToggleChanged );
        _invertedProeprty = imageProperties.AddSubItemAsToggle ( "inverted", "Inverted", 372, _OnInvertedToggleChanged );
        _invertedProeprty.UpdateValue ( false );
        // Inverted and stereoscopic are given initial false values; the light toggle gets none
        // here.
        _strereoscopicProperty.UpdateValue ( false );

        _shapeProperty.AddItem ( PrimitiveType.Quad, _quadShapeSprite, "Quad", 426 );
        _shapeProperty.AddItem ( PrimitiveType.Cube, _cubeShapeSprite, "Cube", 427 );
        _shapeProperty.AddItem ( PrimitiveType.Sphere, _sphereShapeSprite, "Sphere", 428 );
        
        // This runs once every image property exists, so the picker's stored id can be checked.
        UpdateImageAssets ();

        // Set default rotation
        WidgetProperty_Base rotationProperty = _GetPropertyCategory ( "rotation" ).GetProperty ( "rotation" );
        ( (WidgetProperty_Vector3) rotationProperty ).UpdateVector3X ( 90.0f, true );
    }
    public override void OnDoubleClick()
    {
        base.OnDoubleClick ();
        WidgetProperty_Asset imageProperty = ( WidgetProperty_Asset ) GetPropertyInCategory ( "image", "image" );
        imageProperty.OpenSelectAssetWindow ();
    }
    public override void UpdateImageAssets()
    {
        base.UpdateImageAssets ();
        _CleanPropertyIfAssetIsNull ( _imageProperty);
    }
    #endregion

    #region CALLBACKS
    private void _ChangeModel(PrimitiveType primitiveType)
    {
        MeshFilter meshFilter = anchor.GetComponent<MeshFilter> ();
        MeshCollider meshCollider = anchor.GetComponent<MeshCollider> ();

        // Cube and sphere switch to their inverted meshes when the toggle is on, and the quad
        // ignores it. An unmatched type leaves selectedMesh null, and that null is assigned to
        // both the filter and the collider.
        bool inverted = _invertedProeprty.data.mainData.ToLower () == "true";

        Mesh selectedMesh = null;
        switch ( primitiveType )
        {
            case PrimitiveType.Quad:
                selectedMesh = _quadModel;
                break;
            case PrimitiveType.Cube:
                selectedMesh = !inverted ? _cubeModel : _invertedCubeModel;
                break;
            case PrimitiveType.Sphere:
                selectedMesh = !inverted ? _sphereModel : _invertedSphereModel;
                break;
        }

        meshFilter.mesh = selectedMesh;
        // The collider gets the same mesh as the renderer, so raycasts follow the visible shape.
        meshCollider.sharedMesh = selectedMesh;

        // After the mesh swap the image is applied again. If the picker holds an id, the asset for
        // _textureID is reloaded; otherwise the default texture is shown.
        if ( !string.IsNullOrEmpty(_imageProperty.data.mainData) )
            OnImageSelected ( OMap.Get<ZenneTra.Library.LibraryManager> ().GetAsset ( _textureID ) );
        else
            ChangeImage ( defaultTex );
    }
    private void _ChangePrimitiveTypeCallback(object selectedItem)
    {
        // The selected item's mainData is deserialized back into a PrimitiveType.
        _ChangeModel ( ZenneTraSerializer.Deserialize<PrimitiveType> ( ((ZenneTra.Serialization.PropertyData)selectedItem).mainData ) );
    }
    private void _OnInvertedToggleChanged(bool inverted)
    {
        // Nothing happens until a shape has been chosen. After that, both the mesh and the
        // material are rebuilt, since inverted affects both.
        if ( string.IsNullOrEmpty ( _shapeProperty.data.mainData ) )
            return;

        PrimitiveType primitiveType = ZenneTraSerializer.Deserialize<PrimitiveType> ( _shapeProperty.data.mainData );
        _ChangeModel ( primitiveType ); 

        bool stereo = _strereoscopicProperty.data.mainData.ToLower () == "true";
        bool lit = _lightEffectiveProperty.data.mainData.ToLower () == "true";
        _ChangeMaterial ( lit, stereo );
    }
    private void _OnLightEffectiveToggleChanged(bool lit)
    {
        bool stereo = _strereoscopicProperty.data.mainData.ToLower () == "true";
        _ChangeMaterial ( lit, stereo );
        // After the material swap, the asset named by the picker's stored id is run through
        // OnImageSelected again.
        OnImageSelected ( OMap.Get<MainManager> ().libraryModule.libraryManager.GetAsset ( _imageProperty.data.mainData ) );
    }
    private void _OnStereoChanged(bool stereo)
    {
        bool lit = _lightEffectiveProperty.data.mainData.ToLower () == "true";
        _ChangeMaterial ( lit, stereo );
    }

    void _ChangeMaterial(bool lit, bool stereo)
    {
        // The current texture is saved before the material is replaced so it can be moved onto the
        // new material.
        Texture2D tex = (Texture2D)anchor.GetComponent<MeshRenderer> ().material.mainTexture;

        bool inverted = _invertedProeprty.data.mainData.ToLower () == "true";
        Material mat = null;
        if ( inverted )
            mat = _unlitMaterial;
        else
            mat = lit ? _litMaterial : _unlitMaterialTransparent;

        anchor.GetComponent<MeshRenderer> ().material = mat;
        // Stereo scales the texture to (1, 0.5), so only half of its height is shown; mono uses
        // the full texture.
        anchor.GetComponent<MeshRenderer> ().material.SetTextureScale ( "_MainTex", ! stereo ? Vector2.one : new Vector2 ( 1, 0.5f ) );
        // The saved texture is kept only while an image is selected. Otherwise defaultTex, which
        // itself depends on stereo, is applied.
        if ( !string.IsNullOrEmpty ( _imageProperty.data.mainData ) )
            anchor.GetComponent<MeshRenderer> ().material.mainTexture = tex;
        else
            anchor.GetComponent<MeshRenderer> ().material.mainTexture = defaultTex;
    }

    public void OnImageSelected( DataAsset asset)
    {
        // A null asset clears _textureID, and GetAsset is still called with it.
        _textureID = (asset == null) ? null : asset.id;

        // While an id is set, dataManager's loading texture is shown. With no id, null is passed,
        // and ChangeImage turns it into defaultTex.
        ChangeImage(_textureID == null ? null : dataManager.loadingMaterial2D);

        Texture2D texture = (Texture2D)dataManager.GetAsset(_textureID, gameObject, OnImageFinishedDownloading, null, null);

        // There are three outcomes: no id or an empty id shows defaultTex, an immediate texture is
        // shown, and a pending download clears _canBeCopied until OnImageFinishedDownloading sets
        // it again.
        if( string.IsNullOrEmpty(_textureID) )
        {
            ChangeImage(defaultTex);
        }
        else if(!string.IsNullOrEmpty(_textureID) && texture != null)
            ChangeImage ( texture );
        else if ( _textureID != null )
            _canBeCopied = false;
    }

    public void OnImageFinishedDownloading(object asset, object param)
    {
        // If reading gameObject throws because the widget was destroyed while the download was
        // pending, the error is logged and the method returns before any renderer is touched.
        try
        {
            if(gameObject == null)
                Debug.LogError("This line should never execute");
        }
        catch
        {
            Debug.LogError("Game object has been deleted");
            return;
        }

        ChangeImage((Texture2D)asset);

        _canBeCopied = true;
    }

    public void ChangeImage(Texture2D image)
    {
        // A null texture falls back to defaultTex. The same texture is also set on the renderer of
        // the anchor's first child.
        if(image == null)
            image = defaultTex;
        anchor.GetComponent<MeshRenderer> ().material.mainTexture = image;
        anchor.transform.GetChild ( 0 ).GetComponent<MeshRenderer> ().material.mainTexture = image;
    }
    #endregion

    #region Selecting
    public override void DisplayAsSelected()
    {
        // A faint white box (alpha 0.15) is added to every renderer under the anchor, inactive
        // ones included. DisplayUnselected removes every box found this way.
        foreach (MeshRenderer meshRenderer in anchor.GetComponentsInChildren<MeshRenderer>(true))
        {
            var boundBox = meshRenderer.gameObject.AddComponent<BoundBoxes_BoundBox>();
            boundBox.colliderBased = false;
            boundBox.lineColor = new Color(1, 1, 1, 0.15f);
        }
    }
    public override void DisplayUnselected()
    {
        // Inactive children are searched too, matching the set that DisplayAsSelected decorated.
        foreach ( BoundBoxes_BoundBox boundBox in anchor.GetComponentsInChildren<BoundBoxes_BoundBox> ( true ) )
        {
            Destroy ( boundBox );
        }
    }
    #endregion
}
