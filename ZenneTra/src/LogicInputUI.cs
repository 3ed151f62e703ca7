/*
 * Holds inspector references to the widgets used for typed value entry: a text field, a toggle, a
 * list, vector fields and general toggles. The shown code tracks two things. Pointer enter and
 * exit events from Unity's event system set a flag saying whether the pointer is over this panel.
 * IsInputFieldEditing reports whether the text field currently has focus while a node is bound.
 * The node, socket and value-before-edit fields match those in LogicInput_Base, but this class
 * keeps its own private copies.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using ZenneTra.Logic;

public class LogicInputUI : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    #region variables

    public GameObject listItemPrefab;

    // Parent
    public GameObject inputParent;

    // Text Variable
    public InputField inputField;
    public Text inputLabel;

    // Boolean Variable
    public Toggle inputToggle;

    // List
    public GameObject inputListParent;
    public RectTransform inputList;

    // Object Variable
    // inputList is also used when inputting an Object reference

    // Vector Variable
    public GameObject inputVector;
    public InputField inputVectorX;
    public InputField inputVectorY;
    public InputField inputVectorZ;

    // General
    public GameObject firstBar;
    public GameObject ListBackground;
    public Toggle exposeToggle;
    public Toggle delayToggle;
    public InputField customNodeName;

    public bool userInputMode = false;

    // Node related
    Node inputNode;
    Socket inputSocket;
    bool showAttributeValuesBeforeEdit;
    string valueBeforeEdit;

    // Checks if the mouse is over UI
    bool mouseOverInputParent;
    bool mouseOverExposeToggle;
    #endregion //variables

    #region methods
    /// <summary>
    /// True only when a node is bound and the EventSystem's current selection is the text field's
    /// GameObject.
    /// </summary>
    public bool IsInputFieldEditing()
    {
        GameObject go = EventSystem.current.currentSelectedGameObject;
        return inputNode != null && go == inputField.gameObject;
    }
    /// <summary>
    /// Called by the event system; the flag stays true until the matching exit event.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
        mouseOverInputParent = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        mouseOverInputParent = false;
    }
    #endregion //methods
}
