using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using GalvoVo.Conditions;
using UnityEngine.EventSystems;

namespace GalvoVo
{
    /// <summary>
    /// Image assets are deserialized and "stored" in the image holder object within the scene.
    /// In play mode, this object will hold the current selected texture. The asset will not be changeable when in play mode.
    /// </summary>
    public class Picture2DObject : PictureObject, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
    {
        //if OnTouch is active, we need a raycast continuously
        //raycast used to determine whether we're touching or not...
        bool _isMouseDown = false;

        /// <summary>
        /// Loads the texture through the AssetLoader.
        /// </summary>
        public void LoadPicture()
        {
            LoadTexture(assetID);
            SetTexture();
        }

        /// <summary>
        /// Sets the texture onto the texture object.
        /// </summary>
        public override void SetTexture()
        {
            StartCoroutine(DoSetTexture());
        }

        public IEnumerator DoSetTexture()
        {
            // The image stays hidden until a texture is assigned and loading has finished, so an
            // empty RawImage is never shown.
            GetComponent<RawImage>().enabled = false;
            // This polls every frame; while currentTexture stays null, the image stays hidden.
            while (currentTexture == null)
            {
                yield return 0;
            }

            //texture is loaded and done
            GetComponent<RawImage>().texture = currentTexture;

            // The texture is assigned first, but it is only shown once isDoneLoading is set.
            while(!isDoneLoading)
            {
                yield return 0;
            }

            GetComponent<RawImage>().enabled = true;
            // The saved visibility is reapplied now, because enabling the image above would
            // otherwise override it.
            SetVisibilty(isVisible.ToString());

        }

        public override Object GetAsset()
        {
            return GetComponent<RawImage>().texture;
        }

        public override void OnStart()
        {
            if(ignoreRaycast){
            	// A CanvasGroup that does not block raycasts lets pointer events pass through this
            	// image and its children.
            	gameObject.AddComponent<CanvasGroup>().blocksRaycasts = false;
            }
            // An existing texture or an empty asset ID skips loading but still marks the object
            // loaded, which CheckIfDataFullyLoaded waits for.
            if (GetComponent<RawImage>().texture == null && assetID != string.Empty)
            {
                LoadPicture();
            }
            else
            {
                isDoneLoading = true;
            }
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            if (_isMouseDown)
            {
                // OnTouch conditions run every frame from pointer down until release over this
                // object or pointer exit.
                LogicUtilities.RunConditionsOfType<OnTouch>(this);
                //OnTouch
            }


        }
        
         public void OnPointerDown(PointerEventData eventData)
         {
              LogicUtilities.RunConditionsOfType<OnTouchStarted>(this);
              _isMouseDown = true;
         }

         public void OnPointerUp (PointerEventData eventData)
         {
             RaycastResult r = eventData.pointerCurrentRaycast;
             if (r.gameObject != null)
             {
                  // OnTouchEnded fires only when the release lands on this object. A release
                  // elsewhere leaves _isMouseDown set until OnPointerExit.
                  if (eventData.pointerCurrentRaycast.gameObject.Equals(gameObject))
                  {
                        LogicUtilities.RunConditionsOfType<OnTouchEnded>(this);
                        _isMouseDown = false;
                  }
             }
         }

        public void OnPointerExit (PointerEventData eventData)
        {
           // Leaving the image stops OnTouch without firing OnTouchEnded.
           _isMouseDown = false;
        }

        //flat textures can't change active state, should be false
        public override void Activate(bool state)
        {

        }
    }
}
