/*
 * Exposes a Unity Light on the widget's anchor as editable properties and keeps its helper gizmos
 * in step with it. RegisterProperties builds a "Light" category whose callbacks each write one
 * setting straight to the Light component. Changing the light type also swaps which mesh is shown,
 * shows or hides the range and angle fields, and resizes the range sphere or spot cone. Range and
 * angle edits resize those gizmos through the same scale rules, and selection decides whether the
 * sphere or cone is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Creator.Localisation;
using ZenneTra.Serialization;
using GalvoVo;

public class WidgetDirectionalLight : Widget3DObject
{
    public WidgetProperty_IconList lightTypeProperty;
    public WidgetProperty_Toggle castShadowsProperty;

    public GameObject rangeSphere;
    public GameObject spotCone;

    public GameObject directionalMesh;
    public GameObject pointMesh;
    public GameObject spotMesh;

    public Sprite directionalIcon;
    public Sprite pointIcon;
    public Sprite spotIcon;
    
    // Hold this here so we can store all our registered properties
    List<WidgetProperty_Base> dynamicProperties = new List<WidgetProperty_Base>();
    /// <summary>
    /// Category that all light sub-items are added to; it is set in RegisterProperties.
    /// </summary>
    PropertiesCategoryItem lightCat;

    public override string widgetDefaultName
    {
        get
        {
            return OMap.Get<LocalisationDatabase>().Get(387, "Directional Light", -1);
        }
    }

    public override PropertiesFlags propertiesFlags
    {
        get
        {
            return PropertiesFlags.noAnchor | PropertiesFlags.noScale;
        }
    }
    public override void RegisterProperties()
    {
        base.RegisterProperties();
        // The category has to exist before any sub-item is added to it below.
        lightCat = _AddPropertyCategory("light", "Light", 33);
        
        lightTypeProperty = lightCat.AddSubItemAsIconList("Light Type", "Light type", 381,
            new System.Action<object>(_OnLightTypeChange));
        lightTypeProperty.AddItem("Directional", directionalIcon,
            OMap.Get<LocalisationDatabase>().Get(387, "Directional light", -1), -1);
        lightTypeProperty.AddItem("Point", pointIcon,
            OMap.Get<LocalisationDatabase>().Get(398, "Point light", -1), -1);
        lightTypeProperty.AddItem("Spot", spotIcon,
            OMap.Get<LocalisationDatabase>().Get(399, "Spot light", -1), -1);


        var rangeProperty = lightCat.AddSubItemAsTextField("Light Range", "Range", 377, new System.Action<string, object> (_OnLightRangeChange), InputField.CharacterValidation.Decimal);
        // Each field is seeded from the current Light, so the panel starts out matching the
        // component.
        rangeProperty.UpdateValue(anchor.GetComponent<Light>().range);

        // The slider runs from 0 to 90 with a default of 45, which the next line replaces with the
        // light's current spotAngle.
        var angleProperty = lightCat.AddSubItemAsSlider("Light Angle", "Light Angle", 385,  0, 90, 45,_OnLightAngleChange);
        angleProperty.UpdateValue(anchor.GetComponent<Light>().spotAngle);

        lightCat.AddSubItemAsColor("color", "Color", 358, OnChangeColor, OnColorCancel, OnColorOK);

        var intensityInput = lightCat.AddSubItemAsTextField("intensity", "Intensity", 366, _ChangeIntensityPropertyWrapper, InputField.CharacterValidation.Decimal);
        intensityInput.UpdateValue(anchor.GetComponent<Light>().intensity);

        castShadowsProperty = lightCat.AddSubItemAsToggle("shadows", "Cast Shadows - <color=white>PC only</color>", 379,
            OnShadowPropertyChanged);
        // The toggle is shown as on here; the Light's shadow mode only changes when
        // OnShadowPropertyChanged runs.
        castShadowsProperty.UpdateValue(true);


        // Configure dynamic properties of point and spot lights
        rangeProperty.visibilityValues.Add(LightType.Spot);
        // Range is shown for Spot and Point lights, and angle only for Spot. Only these two fields
        // go into dynamicProperties, so the other fields stay visible for every type.
        rangeProperty.visibilityValues.Add(LightType.Point);

        angleProperty.visibilityValues.Add(LightType.Spot);
        dynamicProperties.Add(rangeProperty);
        dynamicProperties.Add(angleProperty);

        // The type list starts on Directional.
        lightTypeProperty.UpdateValue(new PropertyData("Directional"));
    }

    void _OnLightTypeChange(object param)
    {
        // The list keys "Directional", "Point" and "Spot" match LightType member names exactly, so
        // Enum.Parse maps them directly; any other string would throw.
        var type = (LightType)System.Enum.Parse(typeof(LightType), ((PropertyData)param).mainData);
        var light = anchor.GetComponent<Light>();
        light.type = type;

        // Change visibility of properties
        dynamicProperties.ForEach(delegate (WidgetProperty_Base p)
        {
            p.CheckVisibility(type);
        });

        switch (type)
        {

            case LightType.Directional:
                directionalMesh.SetActive(true);
                pointMesh.SetActive(false);
                spotMesh.SetActive(false);
                rangeSphere.SetActive(false);
                spotCone.SetActive(false);
                break;
            case LightType.Point:
                directionalMesh.SetActive(false);
                pointMesh.SetActive(true);
                spotMesh.SetActive(false);
                spotCone.SetActive(false);
                rangeSphere.SetActive(true);
                // The sphere's scale equals the range, so a range of 5 gives a scale of (5, 5, 5).
                rangeSphere.transform.localScale = Vector3.one * light.range;
                break;
            case LightType.Spot:
                directionalMesh.SetActive(false);
                pointMesh.SetActive(false);
                spotMesh.SetActive(true);
                rangeSphere.SetActive(false);
                spotCone.SetActive(true);
                // The cone is resized from the current range and angle when it is shown.
                RecalculateCone();
                break;
            default:
                Debug.LogWarning("Unsupported light type received: " + type);
                break;
        }
    }

    void _OnLightRangeChange(string valueString, object param)
    {
        float value;
        // Text that does not parse is ignored, and the Light keeps its previous range.
        if (float.TryParse (valueString, out value))
        {
            anchor.GetComponent<Light>().range = value;
            // The sphere and cone are resized whatever the type; a hidden gizmo simply keeps the
            // new scale until it is shown.
            rangeSphere.transform.localScale = Vector3.one * value;
            RecalculateCone();
        }
    }
    void _OnLightAngleChange(float angle)
    {
        anchor.GetComponent<Light>().spotAngle = angle;
        RecalculateCone();
    }
    public void OnChangeColor(RGBColor newColor, string tag)
    {
        // The picked color is applied together with its own alpha.
        anchor.GetComponent<Light>().color = newColor.ToUnityColorWithAlpha(newColor.a);
    }

    public void OnColorCancel(RGBColor oldColor, RGBColor newColor)
    {
        anchor.GetComponent<Light>().color = newColor.ToUnityColorWithAlpha(newColor.a);
    }

    public void OnColorOK(RGBColor oldColor, RGBColor newColor)
    {
        anchor.GetComponent<Light>().color = newColor.ToUnityColorWithAlpha(newColor.a);
    }


    /// <summary>
    /// Adapts the text field's two-argument callback to OnIntensityGUIChange, which only needs the
    /// string.
    /// </summary>
    void _ChangeIntensityPropertyWrapper(string val, object param)
    {
        OnIntensityGUIChange(val);
    }
    public void OnIntensityGUIChange(string val)
    {
        float i;
        // As with range, unparsable input leaves the intensity unchanged.
        if (float.TryParse(val, out i))
        {
            anchor.GetComponent<Light>().intensity = i;
        }
    }


    void OnShadowPropertyChanged(bool isCastingShadows)
    {
        // Turning shadows on always selects soft shadows.
        anchor.GetComponent<Light>().shadows = isCastingShadows ? LightShadows.Soft : LightShadows.None;
    }

    public override void DisplayAsSelected()
    {
        // When selected, only the gizmo that matches the current type is shown: the sphere for
        // Point, the cone for Spot, and neither for Directional.
        rangeSphere.SetActive(anchor.GetComponent<Light>().type == LightType.Point);
        spotCone.SetActive(anchor.GetComponent<Light>().type == LightType.Spot);
    }

    public override void DisplayUnselected()
    {
        rangeSphere.SetActive(false);
        spotCone.SetActive(false);
    }

    void RecalculateCone() {
        var light = anchor.GetComponent<Light>();
        // radius = |range × tan(spotAngle)|; range 10 with angle 45° gives tan = 1, so the radius
        // is 10 and the scale is (10, 10, 10). The cone's depth always equals the range.
        float radius = Mathf.Abs(light.range * Mathf.Tan(light.spotAngle * Mathf.Deg2Rad));
        spotCone.transform.localScale = new Vector3(radius, radius, light.range);
    }
}
