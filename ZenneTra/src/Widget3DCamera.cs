/*
 * Implements a VR camera widget that cannot be deleted. It renders into a RenderTexture shown in
 * the properties panel and exposes background and post-process settings. RegisterProperties finds
 * the stage's scene camera and this widget's own Camera, and makes sure Bloom, AmbientOcclusion
 * and AntiAliasing components exist on the scene camera. It then builds preview, background and
 * post-process categories whose callbacks write into those components. Update runs every frame and
 * rebuilds the render texture when the screen's aspect ratio changes. It looks up the preview
 * viewer, so RegisterProperties must have run first.
 */
using UnityEngine;

using UnityEngine.UI;

using UnityStandardAssets.CinematicEffects;
using UnityStandardAssets.ImageEffects;

using Bloom = UnityStandardAssets.CinematicEffects.Bloom;
using GalvoVo;

public class Widget3DCamera : Widget3DObject
{
    /// <summary>
    /// The texture is serialized so one already exists for Update to compare against. Update
    /// replaces it whenever its size no longer matches the screen.
    /// </summary>
    [SerializeField]
    private RenderTexture _renderTexture;
    //PROPERTIES
    private Camera _sceneCamera;

    /// <summary>
    /// This is the widget's own Camera, which renders the preview. _sceneCamera is the stage camera
    /// that carries the effects.
    /// </summary>
    private Camera _widgetCamera;

    private Bloom _bloom;
    private SunShafts _sunShafts;
    private AmbientOcclusion _ambientOcclusion;
    private AntiAliasing _antiAliasing;

    public override string widgetDefaultName { get { return OMap.Get<Creator.Localisation.LocalisationDatabase> ().Get ( 49, "Camera" ); } }
    public override bool canBeDeleted { get { return false; } }
    public override PropertiesFlags propertiesFlags { get { return PropertiesFlags.noAnchor | PropertiesFlags.noScale; } }
    public override SupportedProjectTypes supportedProjetTypes { get { return SupportedProjectTypes.VR; } }
    public override bool isDisplayableObject { get { return true; } }

    void Update()
    {
        // Height is fixed at 512 and width follows the screen aspect. For example, 1920x1080 gives
        // (int)(512 * 1.777...) = 910, so the texture is 910x512.
        int width = (int) ( 512 * ( (float) Screen.width / (float) Screen.height ) );
        int height = 512;
        if ( _renderTexture.width != width || _renderTexture.height != height )
        {
            // The camera's target is cleared before the old texture is released, so the camera is
            // not left pointing at it. The new texture has a 24-bit depth buffer and is handed to
            // the preview viewer before becoming the target.
            GetComponent<Camera> ().targetTexture = null;
            _renderTexture.Release ();
            _renderTexture = new RenderTexture ( width, height, 24 );
            _renderTexture.Create ();
            ( (WidgetProperty_TextureViewer) GetPropertyInCategory ( "preview", "texture_view" ) ).SetTexture ( _renderTexture );
            GetComponent<Camera> ().targetTexture = _renderTexture;
        }
    }


    #region RegisterProperties
    public override void RegisterProperties()
    {
        base.RegisterProperties ();
        
        _sceneCamera = OMap.Get<StageManager> ().cameraControlerManager.cam;
        _widgetCamera = GetComponent<Camera> ();

        // Each effect reuses the component found on the scene camera or adds one. The toggles
        // below only enable or disable these components.
        _bloom = _sceneCamera.GetComponent<Bloom> () ?? _sceneCamera.gameObject.AddComponent<Bloom>();
        _ambientOcclusion = _sceneCamera.GetComponent<AmbientOcclusion> () ?? _sceneCamera.gameObject.AddComponent<AmbientOcclusion>();
        _antiAliasing = _sceneCamera.GetComponent<AntiAliasing> () ?? _sceneCamera.gameObject.AddComponent<AntiAliasing>();
        
        // --- PREVIEW ---
        PropertiesCategoryItem previewProperties = _AddPropertyCategory ( "preview", "Preview", 38 );
        // The viewer is bound to this widget's Camera. Update finds it again through the ids
        // preview and texture_view to pass it each resized texture.
        previewProperties.AddTextureViewerProperty ( "texture_view", null, GetComponent<Camera>() );
        // --- GAZE CROSSHAIR ---
        previewProperties.AddLabelProperty ( "Gaze Crosshair", "Gaze Crosshair", 356 );
        previewProperties.AddSubItemAsAsset ( "gaze_crosshair", AssetType.Image );

        // --- BACKGROUND ---
        PropertiesCategoryItem backgroundProperties = _AddPropertyCategory ( "skybox", "Background", 357 );
        // Only the widget camera's background colour changes; the scene camera keeps its own.
        backgroundProperties.AddSubItemAsColor ( "SolidColor Color", "Color", 358, _OnSkyBoxColorChange, null, null, new RGBColor ( 0.2f, 0.3f, 0.47f ) );

        // --- POST-PROCESS ---
        PropertiesCategoryItem bloomProperties = _AddPropertyCategory ( "postprocess", "Bloom - <color=white>PC only</color>", 360 );
        WidgetProperty_Toggle bloomToggle = bloomProperties.AddSubItemAsToggle ( "Bloom Active", "Enabled", 361, _OnBloomToggle );
        bloomToggle.UpdateValue ( false );
        bloomProperties.AddSubItemAsSlider ( "Bloom Intensity", "Bloom intensity", 362, 0.0f, 1.0f, 0.53f, _OnBloomIntensityChange );
        bloomProperties.AddSubItemAsSlider ( "Bloom Radius", "Bloom radius", 363, 1.0f, 7.0f, 1.46f, _OnBloomRadiusChange );
        bloomProperties.ToggleMinimize ();

        // --- AMBIENT OCCLUSION ---
        PropertiesCategoryItem aoProperties = _AddPropertyCategory ( "postprocess", "Ambient Occlusion - <color=white>PC only</color>", 364 );
        WidgetProperty_Toggle aoToggle = aoProperties.AddSubItemAsToggle ( "AmbientOcclution Active", "Enabled", 361, _OnAOToggle );
        aoToggle.UpdateValue ( false );
        // Decimal validation limits what can be typed, since _OnAORadius converts the text with
        // float.Parse.
        WidgetProperty_TextField aoRadiusText = aoProperties.AddSubItemAsTextField ( "AmbientOcclution Radius", "Radius", 365, _OnAORadius, InputField.CharacterValidation.Decimal );
        aoRadiusText.UpdateValue ( 0.3f );
        aoProperties.AddSubItemAsSlider ( "AmbientOcclution Intensity", "Intensity", 366, 0.0f, 4.0f, 1.0f, _OnAOIntensityChange );
        aoProperties.ToggleMinimize ();

        // --- ANTI ALIASING ---
        PropertiesCategoryItem aaProperties = _AddPropertyCategory ( "postprocess", "Anti aliasing - <color=white>PC only</color>", 367 );
        WidgetProperty_Toggle aaToggle = aaProperties.AddSubItemAsToggle ( "AntiAliasing Active", "Enabled", 361, _OnAAToggle );
        aaToggle.UpdateValue ( false );
        aaProperties.ToggleMinimize ();
    }
    #endregion

    #region Selecting
    public override void DisplayAsSelected()
    {
        base.DisplayAsSelected ();
    }
    public override void DisplayUnselected()
    {
        base.DisplayUnselected ();
    }
    #endregion

    #region CALLBACKS
    /// <summary>
    /// The list box is emptied first so repeated calls do not duplicate entries. Then each
    /// WidgetDirectionalLight on the stage is added with its guid string as the item value.
    /// </summary>
    private void _GetLightsList(WidgetProperty_ListBox listBox)
    {
        listBox.EmptyListBox ();

        StageManager sManager = OMap.Get<StageManager> ();
        foreach ( WidgetBase widget in sManager.stageWidgets )
            if ( widget is WidgetDirectionalLight )
                listBox.AddListBoxItem( widget.widgetName, -1, widget.guid.ToString() );
    }

    void _OnSkyboxSunChange( object param )
    {
        CameraClearFlags skyboxCameraFlags = CameraClearFlags.Skybox;

        // mainData holds the name of a CameraClearFlags member. An empty or null value leaves both
        // cameras unchanged; otherwise both get the same flags, so the preview and the scene
        // agree.
        string selectedVal = ( (ZenneTra.Serialization.PropertyData) param ).mainData;

        if ( !string.IsNullOrEmpty ( selectedVal ) )
        {
            skyboxCameraFlags = ( CameraClearFlags ) System.Enum.Parse ( typeof ( CameraClearFlags ), selectedVal );

            _sceneCamera.clearFlags = skyboxCameraFlags;
            _widgetCamera.clearFlags = skyboxCameraFlags;
        }
    }

    void _OnSkyBoxColorChange(RGBColor newColor, string str)
    {
        _widgetCamera.backgroundColor = newColor.ToUnityColor ();
    }

    #region SKYBOX SUNSHAFTS
    private void _OnSunShaftsSunChange(object param)
    {
        // The selected id is compared with each stage widget's guid string, the same form
        // _GetLightsList stores. The first match becomes the sun transform, and no match leaves
        // the current one in place.
        if(param != null)
        {
            string selectedLightID = ((ZenneTra.Serialization.PropertyData)param).mainData;

            WidgetBase[] widgets = OMap.Get<StageManager> ().stageWidgets;
            foreach(WidgetBase widget in widgets)
            {
                if(widget.guid.ToString() == selectedLightID)
                {
                    _sunShafts.sunTransform = widget.transform;
                    break;
                }
            }
        }
    }
    private void _OnSunShaftsToggle(bool toggleEnabled)
    {
        _sunShafts.enabled = toggleEnabled;
    }
    private void _OnSunShaftsThreshhold(RGBColor newColor, string str)
    {
        _sunShafts.sunThreshold = newColor.ToUnityColor ();
    }
    private void _OnSunShaftsColor(RGBColor newColor, string str)
    {
        _sunShafts.sunColor = newColor.ToUnityColor ();
    }
    private void _OnSunShaftsDistanceChanged(float distance)
    {
    }
    private void _OnSunShaftsBlurChanged(float blur)
    {
        _sunShafts.sunShaftBlurRadius = blur;
    }
    private void _OnSunShaftsIntensityChanged(float intensity)
    {
        _sunShafts.sunShaftIntensity = intensity;
    }
    #endregion

    #region POST-PROCESS
    /// <summary>
    /// These post-process callbacks change components on the scene camera, not on the widget
    /// camera.
    /// </summary>
    private void _OnBloomToggle(bool toggleEnabled)
    {
        _bloom.enabled = toggleEnabled;
    }
    private void _OnBloomIntensityChange(float intensity)
    {
        _bloom.settings.intensity = intensity;
    }
    private void _OnBloomRadiusChange(float radius)
    {
        _bloom.settings.radius = radius;
    }

    private void _OnAOToggle(bool toggleEnabled)
    {
        _ambientOcclusion.enabled = toggleEnabled;
    }
    private void _OnAOIntensityChange(float intensity)
    {
        _ambientOcclusion.settings.intensity = intensity;
    }
    private void _OnAORadius(string radiusStr, object oparam)
    {
        // The field's text becomes the radius directly; for example, "0.3" sets a radius of 0.3.
        _ambientOcclusion.settings.radius = float.Parse(radiusStr);
    }
    private void _OnAAToggle(bool toggleEnabled)
    {
        _antiAliasing.enabled = toggleEnabled;
    }
    #endregion
    #endregion
}
