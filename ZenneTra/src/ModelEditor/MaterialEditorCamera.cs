/*
 * Preview camera control that counts as active while the mouse is over the preview rectangle or a
 * drag is underway, so drags continue outside it.
 */
using UnityEngine;

namespace ModelEditor
{
    public class MaterialEditorCamera : CameraControlManager
    {
        public int defaultZoom;
        public RectTransform previewArea;
       
        public override bool isActive
        {
            get
            {
                bool result = Utilities.CheckIfMouseIsOverRectTransform(previewArea);
                return (result | isDragging);    
            }
        }
    }
}
