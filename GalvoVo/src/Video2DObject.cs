/*
 * Shows a video on a UI RawImage and turns pointer input into condition events. OnStart runs
 * LoadVideo alongside DoWaitForVideoMaterials, which keeps the image hidden until a material
 * exists and loading is done. Pointer handlers set a flag that OnUpdate reads to fire OnTouch
 * every frame while pressed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using GalvoVo.Conditions;

namespace GalvoVo
{
    public class Video2DObject : VideoObject, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
    {	
        protected override IEnumerator DoWaitForVideoMaterials ()
        {
            GetComponent<RawImage>().enabled = false;
            while (material == null)
                yield return 0;

            GetComponent<RawImage>().material = material;
            while (!isDoneLoading)
                yield return 0;

            GetComponent<RawImage>().enabled = true;
            SetVisibilty(isVisible.ToString());
        }
		
        public override void OnStart () {

            // A CanvasGroup with blocksRaycasts off lets UI raycasts pass through this object, so
            // the pointer handlers below receive no events.
            if (ignoreRaycast)
                gameObject.AddComponent<CanvasGroup>().blocksRaycasts = false;

			if (assetID != string.Empty)
            {
                StartCoroutine (	LoadVideo(assetID));
                StartCoroutine ( DoWaitForVideoMaterials());
            }
			else
			isDoneLoading = true;
		}

       
        public override void OnUpdate()
        {
            base.OnUpdate();
            if (_isMouseDown)
            {
                LogicUtilities.RunConditionsOfType<OnTouch>(this, null, false);
               
            }
        }

        bool _isMouseDown;
        public void OnPointerDown(PointerEventData eventData)
        {
            
            LogicUtilities.RunConditionsOfType<OnTouchStarted>(this, null, false);
            _isMouseDown = true;
        }



        /// <summary>
        /// The press only ends here when the release ray still hits this object; a release
        /// elsewhere is cleared by OnPointerExit instead.
        /// </summary>
        public void OnPointerUp(PointerEventData eventData)
        {
            RaycastResult pRaycastResult = eventData.pointerCurrentRaycast;
            if (pRaycastResult.gameObject != null)
            {
                if ((eventData.pointerCurrentRaycast.gameObject).Equals(this.gameObject))
                {
                    LogicUtilities.RunConditionsOfType<OnTouchEnded>(this, null, false);
                    _isMouseDown = false;
                }
            }
        }
        
      

        public void OnPointerExit(PointerEventData eventData)
        {
            _isMouseDown = false;
        }

        /// <summary>
        /// Left empty, so activation changes do not affect this object.
        /// </summary>
        public override void Activate (bool state)
        {
        }
    }
}
