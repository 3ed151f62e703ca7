/*
 * Turns a scene object into editable 3D text drawn by the TextMeshPro on its first child. The
 * "text" category holds a font size field and a text field, and their wrappers call
 * ChangeFontSizeCallback and ChangeTextCallback. Each change starts RecalcualteBounds on
 * MainManager's coroutine runner. That coroutine rebuilds the text mesh and, after the frame ends,
 * replaces the anchor's BoxCollider so it fits the new text.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using System.Collections.Generic;
using Creator.Localisation;

public class Widget3DText : Widget3DObject {

	public Widget3DText() {

	}
    public override PropertiesFlags propertiesFlags {
        get {
            return PropertiesFlags.noAnchor | PropertiesFlags.noScale;
        }
    }

    public override string widgetDefaultName {
        get {
                return "3D "+OMap.Get<LocalisationDatabase>().Get(31, "Text", -1);
        }
    }

    /// <summary>
    /// Hiding only disables the renderer; the object and its collider stay active.
    /// </summary>
    protected override void _ToggleVisibility(bool visible) {
        anchor.GetComponent<MeshRenderer>().enabled = visible;
    }

    public override void RegisterProperties() {
        base.RegisterProperties();

        PropertiesCategoryItem textCategory = _AddPropertyCategory("text", "Text", 31);
        WidgetProperty_TextField fontSizeText = textCategory.AddSubItemAsTextField("font size", "Font size", 382, _ChangeFontSizePropertyWrapper);
        WidgetProperty_TextField widgetText = textCategory.AddSubItemAsTextField("text", "Text", 31, _ChangeTextPropertyWrapper);

        // The field shows the literal "Default text", while the text actually applied comes from
        // the localisation lookup with the same fallback.
        fontSizeText.UpdateValue("5");
        widgetText.UpdateValue("Default text");

        // Also applies the defaults to the TextMeshPro directly, so the text and bounds are set
        // when registration finishes.
        ChangeFontSizeCallback("5");
        ChangeTextCallback(OMap.Get<LocalisationDatabase>().Get(383, "Default text", -1));
    }

    /// <summary>
    /// Text widgets show no selection highlight.
    /// </summary>
    public override void DisplayAsSelected() {  }

    public override void DisplayUnselected() {  }

    private void _ChangeFontSizePropertyWrapper(string val, object param) {
        ChangeFontSizeCallback(val);
    }

    public void ChangeFontSizeCallback(string val) {
        // An empty field becomes size 0; text that does not parse leaves the current size
        // unchanged.
        if(val == string.Empty)
            val = "0";
        float fsFloat;
        if (float.TryParse(val, out fsFloat)){
            transform.GetChild(0).GetComponent<TextMeshPro>().fontSize = fsFloat;
            // The coroutine runs on MainManager's instance, not on this component.
            MainManager.instance.StartCoroutine(RecalcualteBounds());
        }
    }

    private void _ChangeTextPropertyWrapper(string val, object param) {
        ChangeTextCallback(val);
    }

    public void ChangeTextCallback(string val) {
        transform.GetChild(0).GetComponent<TextMeshPro>().text = val;
        MainManager.instance.StartCoroutine(RecalcualteBounds());
    }

    private IEnumerator RecalcualteBounds() {
        // Zeroing the container size and forcing a mesh update lets the text recompute its extent
        // before the collider is rebuilt.
        anchor.GetComponent<TextContainer>().size = Vector2.zero;
        anchor.GetComponent<TextMeshPro>().ForceMeshUpdate();

        // Waiting until the end of the frame lets the updated mesh take effect before the collider
        // is measured.
        yield return new WaitForEndOfFrame();

        // DestroyImmediate removes the old collider at once, so the freshly added BoxCollider
        // sizes itself to the current bounds without coexisting with the stale one.
        DestroyImmediate(anchor.GetComponent<BoxCollider>());
        anchor.gameObject.AddComponent<BoxCollider>();
    }
}
