/*
 * Exposes the current scene's ambient colour as a property stored in the scene data as a string.
 * Setting it applies the colour to RenderSettings and updates the colour button. Initialize
 * connects the button so that a picked colour goes back through the setter.
 */
using ZenneTra.GUI;

using UnityEngine;
using GalvoVo;

public class SceneSettings : MonoBehaviour
{
    [SerializeField] ZenneTra.GUI.ColorButton colorButton;


    public Color ambientColor
    {
        get
        {
            RGBColor color = new RGBColor();
            color.FromStringWithAlpha(OMap.Get<GUISceneSelector>().GetCurrentScene().ambientColor);
            return color.ToUnityColor();
        }
        set
        {
            RGBColor color = new RGBColor();
            color.FromUnityColor(value);
            // Alpha is forced to 1, so a translucent pick is stored and applied as opaque.
            color.a = 1;
            string orgColor = OMap.Get<GUISceneSelector>().GetCurrentScene().ambientColor = color.ToStringWithAlpha();

            RenderSettings.ambientLight = color.ToUnityColor();
            colorButton.ChangeColor(color, true);
        }
    }

    public void Initialize()
    {
        colorButton.Initialize(null, null, OnAmbientColorChanged);
    }

    public void OnAmbientColorChanged(RGBColor oldColor, RGBColor newColor)
    {
        ambientColor = newColor.ToUnityColor();
    }
}
