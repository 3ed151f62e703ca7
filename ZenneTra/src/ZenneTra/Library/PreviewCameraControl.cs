/*
 * Camera control for the model preview. isActive is true only while the exact ModelPreview type is
 * shown and the mouse is over its preview area, or while isDragging is set, so a drag that leaves
 * the area keeps control.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using ZenneTra.GUI;

namespace ZenneTra.Library
{
	public class PreviewCameraControl : CameraControlManager
	{
		public int defaultZoom;
		
		public PreviewCameraControl():base()
		{
		}
		
		public void ResetZoom () 
		{
			
		}

        public override bool isActive
        {
            //Checks if this camera control is active.
            get
            {
                if (Preview.instance.previewObject == null || Preview.instance.previewObject.GetType() != typeof(ModelPreview))
                {
                    return false;
                }
                Vector3 mousePos = Input.mousePosition;

                RectTransform previewArea = ((ModelPreview)Preview.instance.previewObject).previewArea;

                // The screen point is tested against the preview area using Camera.main.
                bool inside =  RectTransformUtility.RectangleContainsScreenPoint(previewArea, mousePos, Camera.main);
                return inside || this.isDragging;
            }
        }
	}
}
