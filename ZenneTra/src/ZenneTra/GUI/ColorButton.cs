/*
 * Button that shows a colour and edits it through the shared ColorPicker. Initialize must run
 * first: it stores the three callbacks, caches the Image and sets the colour to white. OnClick
 * opens the picker with the current colour and this button's internal handlers. Live changes go
 * through ChangeColor, which forwards the colour with the GameObject's tag; cancel and OK apply
 * the old or the new colour before calling the stored callbacks.
 */
using UnityEngine;
using ZenneTra;
using UnityEngine.UI;
using System;
using GalvoVo;

namespace ZenneTra.GUI
{
    public class ColorButton : MonoBehaviour
    {
        private Action<RGBColor, string> _onColorChange = null;
        private Action<RGBColor, RGBColor> _onCancel = null;
        private Action<RGBColor, RGBColor> _onOK = null;
        private RGBColor _color;
        private Image _buttonImage;

        public RGBColor color
        {
            get
            {
                return _color;
            }
        }

        /// <summary>
        /// Changes our color. It can optionally invoke the callback between the inserted color and our color.
        /// </summary>
        /// <param name="color">The new color.</param>
        /// <param name="invokeCallback">Should we invoke the callback?</param>
        public void ChangeColor(RGBColor color, bool invokeCallback = true)
        {
            _color = color;

            // The colour is passed to the handler together with this GameObject's tag.
            if (invokeCallback && _onColorChange != null)
            {
                _onColorChange(color, tag);
            }

            // _buttonImage is null until Initialize has run.
            _buttonImage.color = color.ToUnityColor();
        }

        public void Initialize(Action<RGBColor, string> onColorChange, Action<RGBColor, RGBColor> onCancel, Action<RGBColor, RGBColor> onOK)
        {
            _onColorChange = onColorChange;
            _onCancel = onCancel;
            _onOK = onOK;

            _buttonImage = GetComponent<Image>();

            _color = new RGBColor(1, 1, 1);
        }

        //Internal callback called when the color picker has changed a color
        public void OnColorChangeInternal(RGBColor color, string tag)
        {
            ChangeColor(color);
        }

        public void OnCancelInternal(RGBColor oldColor, RGBColor newColor)
        {
            // ChangeColor also raises the change callback with the old colour. By the time
            // _onCancel runs, color already equals oldColor, so both of its arguments are the old
            // colour.
            ChangeColor(oldColor);
            if (_onCancel != null)
            {
                _onCancel(oldColor, this.color);
            }

            _buttonImage.color = _color.ToUnityColor();
        }

        public void OnOkInternal(RGBColor oldColor, RGBColor newColor)
        {
            // Applying the new colour raises the change callback before _onOK receives the old and
            // the new colours.
            ChangeColor(newColor);
            if (_onOK != null)
            {
                _onOK(oldColor, newColor);
            }

            _buttonImage.color = color.ToUnityColor();
        }

        public void OnClick()
        {
            ColorPicker.instance.Show(_color, OnColorChangeInternal, OnCancelInternal, OnOkInternal);
        }
    }
}
