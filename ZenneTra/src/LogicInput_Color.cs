/*
 * Edits a color socket through four text fields for R, G, B and A. OpenForEdit fills the fields
 * from the current color and builds the title from the socket's name and type. Submit parses the
 * fields and stores the new color along with one history step, but only when the color changed. On
 * Variable nodes, attribute 0 holds the color and attributes 1 to 4 hold r, g, b and a as numbers.
 * SyncColor copies the color out into those number attributes. SyncColorComponents copies a single
 * edited number back into the color. FinishInputEditing then syncs duplicate variables and
 * reverses OpenForEdit's side effects.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using ZenneTra.Logic;

public class LogicInput_Color : LogicInput_Base
{
    #region variables

    public InputField inputVectorR;
    public InputField inputVectorG;
    public InputField inputVectorB;
    public InputField inputVectorA;

    #endregion //variables

    #region methods

    public void SubmitColor()
    {
        Socket.ColorData color = (Socket.ColorData)inputSocket.data;
        Color vFrom = color.color;
        float r, g, b, a;
        // All four fields must parse, or the old color is kept. For example, the inputs "1",
        // "0.5", "x" and "1" leave vTo equal to vFrom, so no record is added.
        Color vTo = (float.TryParse(inputVectorR.text, out r) && float.TryParse(inputVectorG.text, out g) && float.TryParse(inputVectorB.text, out b) && float.TryParse(inputVectorA.text, out a)) ? new Color(r, g, b, a) : vFrom;
        if (vFrom != vTo)
        {
            // The color is written before the record is added, so the record describes a change
            // that has already been applied.
            color.color = vTo;
            HistoryEngine.inst.AddRecord(new HistoryRecSocketAttrColor(inputSocket, vFrom, vTo));
            HistoryEngine.inst.SaveState();
        }
        // This runs even when the color did not change, so the number attributes always mirror
        // attribute 0 after a submit.
        if (inputNode.info.nodeType == NodeType.Variable)
        {
            SyncColor();
        }
        
        FinishInputEditing();
    }

    #region UI
    public override void FinishInputEditing()
    {
        LogicModule.inst.toolTipSinglton.toolTipsDisabled = false;

        if (inputNode.info.nodeType == NodeType.Variable)
        {
            // This runs only when attribute 0 is a color; if the edited socket is attribute 0
            // itself, none of the component branches match and the color stays as it is.
            if (inputSocket != null && inputNode.attributes[0].info.type == SocketType.Attribute_Color)
            {
                SyncColorComponents();
            }
            LogicModule.inst.flowCreator.SyncDuplicateVariables(inputNode);
        }

        inputNode.SetInnerColor();

        if (inputSocket != null)
        {
            inputSocket.ShowAttributeValue(showAttributeValuesBeforeEdit);
        }

        LogicModule.inst.logicCamera.ResetPan();
    }

    #endregion //UI

    #region input

    /// <summary>
    /// Index mapping: attribute 0 is the color, and attributes 1 to 4 are r, g, b and a. For
    /// example, a color of (1, 0.5, 0, 1) gives the numbers 1, 0.5, 0 and 1.
    /// </summary>
    private void SyncColor()
    {
        ((Socket.NumberData)inputNode.attributes[1].data).number = ((Socket.ColorData)inputNode.attributes[0].data).color.r;
        ((Socket.NumberData)inputNode.attributes[2].data).number = ((Socket.ColorData)inputNode.attributes[0].data).color.g;
        ((Socket.NumberData)inputNode.attributes[3].data).number = ((Socket.ColorData)inputNode.attributes[0].data).color.b;
        ((Socket.NumberData)inputNode.attributes[4].data).number = ((Socket.ColorData)inputNode.attributes[0].data).color.a;
    }
    private void SyncColorComponents()
    {
        // Only the component whose socket was edited is copied back; the other channels keep their
        // current values.
        if (inputSocket == inputNode.attributes[1])
        {
            ((Socket.ColorData)inputNode.attributes[0].data).color.r = ((Socket.NumberData)inputNode.attributes[1].data).number;
        }
        else if (inputSocket == inputNode.attributes[2])
        {
            ((Socket.ColorData)inputNode.attributes[0].data).color.g = ((Socket.NumberData)inputNode.attributes[2].data).number;
        }
        else if (inputSocket == inputNode.attributes[3])
        {
            ((Socket.ColorData)inputNode.attributes[0].data).color.b = ((Socket.NumberData)inputNode.attributes[3].data).number;
        }
        else if (inputSocket == inputNode.attributes[4])
        {
            ((Socket.ColorData)inputNode.attributes[0].data).color.a = ((Socket.NumberData)inputNode.attributes[4].data).number;
        }
    }
    #endregion //input

    public override void OpenForEdit(object target)
    {
        Socket socket = target as Socket;
        if (socket == null)
            return;

        Exists = true;
        LogicModule.inst.toolTipSinglton.HideToolTip(true);
        LogicModule.inst.toolTipSinglton.toolTipsDisabled = true;

        showAttributeValuesBeforeEdit = Toolbox.showAttributeValues;
        socket.ShowAttributeValue(true);
        inputSocket = socket;
        inputNode = socket.GetNode();
        inputNode.SetInnerColorSelected();
        SetPosition(socket.origin.position);
        // Substring(10) drops the first ten characters of the type name, so Attribute_Color
        // becomes "color"; a socket named "Tint" gets the title "tint <color>:".
        Title.text = socket.info.name.ToLower() + " <" + socket.info.type.ToString().Substring(10).ToLower() + ">:";
        Color color = ((Socket.ColorData)socket.data).color;
        // Seeding the fields from the current color means untouched fields parse back to the same
        // channel values.
        inputVectorR.text = color.r.ToString();
        inputVectorG.text = color.g.ToString();
        inputVectorB.text = color.b.ToString();
        inputVectorA.text = color.a.ToString();
    }
    internal override void Submit()
    {
        SubmitColor();
    }
    #endregion //methods
}
