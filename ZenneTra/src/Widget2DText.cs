/*
 * Provides a 2D text widget whose Text component is driven by a font size field and a text field.
 * RegisterProperties hides the scale category and fixes the transform size at 200 by 100. It then
 * fills both fields with defaults and calls the change callbacks directly, so the Text component
 * matches the fields from the start. The field wrappers drop the extra parameter and forward to
 * the public callbacks.
 */
using UnityEngine;
using UnityEngine.UI;

public class Widget2DText : Widget2DObject
{
    public override string widgetDefaultName { get { return "2D " + OMap.Get<Creator.Localisation.LocalisationDatabase> ().Get ( 31, "Text" ); } }

    protected override void _ToggleVisibility( bool visible )
    {
        // Only the Text component is toggled, so the GameObject itself stays active while hidden.
        transform.GetComponent<Text> ().enabled = visible;
    }
    
    public override void RegisterProperties()
    {
        base.RegisterProperties ();

        HideCategory ( "scale" );
        transformObject.UpdateScale ( new Vector3 ( 200, 100, 1 ), true );

        PropertiesCategoryItem textProperties = _AddPropertyCategory ( "text", "Text", 31 );

        WidgetProperty_TextField fontProperty = textProperties.AddSubItemAsTextField ( "font size", "Font size", 382, _ChangeFontSizePropertyWrapper, InputField.CharacterValidation.None );
        WidgetProperty_TextField textProperty = textProperties.AddSubItemAsTextField ( "text", "Text", 31, _ChangeTextPropertyWrapper, InputField.CharacterValidation.None );

        fontProperty.UpdateValue ( "40" );
        textProperty.UpdateValue ( OMap.Get<Creator.Localisation.LocalisationDatabase> ().Get ( 383, "Default text" ) );

        ChangeFontSizeCallback ( "40" );
        ChangeTextCallback ( OMap.Get<Creator.Localisation.LocalisationDatabase> ().Get ( 383, "Default text" ) );
    }

    /// <summary>
    /// Left empty, so selecting this widget adds no visual highlight.
    /// </summary>
    public override void DisplayAsSelected()
    {
    }

    public override void DisplayUnselected()
    {
    }

    void _ChangeFontSizePropertyWrapper(string val, object param) { ChangeFontSizeCallback ( val ); }
    public void ChangeFontSizeCallback( string val )
    {
        // An emptied field is read as "0", so clearing it sets font size 0. Any other non-numeric
        // entry, such as "abc", fails TryParse and leaves the size unchanged.
        if ( val == string.Empty ) val = "0";

        int newFontSize;
        if ( int.TryParse ( val, out newFontSize ) )
            GetComponent<Text> ().fontSize = newFontSize;
    }

    void _ChangeTextPropertyWrapper( string val, object param ) { ChangeTextCallback ( val ); }
    public void ChangeTextCallback( string val )
    {
        GetComponent<Text> ().text = val;
    }
}
