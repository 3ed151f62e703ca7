/*
 * Runs the library's preview pane as a singleton. ChangePreview clears the previous preview and,
 * for assets that are still processing or failed, shows only a message. Otherwise it instantiates
 * the prefab matching the asset type under the mask and hands it the asset. SetCameraPosition fits
 * the preview camera to a UI rectangle, and module enter and exit events go to the active preview
 * object.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using ZenneTra.GUI;
using Newtonsoft.Json;

namespace ZenneTra.Library
{
	public class Preview : MonoBehaviour
    {
		public static Preview instance;
		
		public Texture2D loadingTex;
		public RectTransform cameraSizer;
        public Text errorText;
        public GameObject mask;

		public ImagePreview imagePreviewPrefab;
        public VideoPreview videoPreviewPrefab;
        public ModelPreview modelPreviewPrefab;
        public SoundPreview soundPreviewPrefab;
        public TextPreview textPreviewPrefab;
        
		public PreviewBase previewObject;
		public Camera previewCamera;

        public Widget3DModel modelInWorld;

        /// <summary>
        /// Null while nothing is previewed; preview classes compare download parameters against its
        /// id.
        /// </summary>
        public DataAsset currentAsset { get { return _currentAsset; } }
        private DataAsset _currentAsset;
		
		public void Initialize () 
        {
			instance = this;
        }
		
		public void ClearPreview () 
        {
			// previewObject is not reset here; once Unity destroys the object, the field compares
			// equal to null through Unity's overloaded equality.
			if(previewObject != null)
			{
				Destroy(previewObject.gameObject);
			}
            mask.SetActive(false);
            errorText.gameObject.SetActive(false);
            _currentAsset = null;
        }

        /// <summary>
        /// Treats the sizer's position as its centre and scales its rect size by the canvas scale
        /// factor. For example, x 500, width 200 and scale 1.5 give a pixel rect with x 350 and
        /// width 300.
        /// </summary>
        public void SetCameraPosition()
        {
            previewCamera.gameObject.SetActive(true);

            Rect r = new Rect();
            r.x = (cameraSizer.position).x - (cameraSizer.rect.width * 0.5f) * MainManager.instance.guiCanvas.scaleFactor;
            r.width = (cameraSizer.rect.width * MainManager.instance.guiCanvas.scaleFactor);
            r.y = (cameraSizer.position).y - (cameraSizer.rect.height * 0.5f) * MainManager.instance.guiCanvas.scaleFactor;
            r.height = (cameraSizer.rect.height * MainManager.instance.guiCanvas.scaleFactor);

            previewCamera.pixelRect = r;
        }

        public void ChangePreview(DataAsset asset)
        {
            ClearPreview();
            // Processing and failed assets get only a message: no preview object is created and
            // currentAsset stays null.
            if (asset.status == DataAsset.StatusType.beingProcessed)
            {
                errorText.gameObject.SetActive(true);
                errorText.text = "asset is being processed.please wait...";
                return;
            }
            if (asset.status == DataAsset.StatusType.error)
            {
                errorText.gameObject.SetActive(true);
                errorText.text = "an error has occured with your file. please delete it and try uploading again";
                return;
            }

            switch(asset.assetType)
            {
                case AssetType.Image : previewObject = Instantiate(imagePreviewPrefab); break;
                case AssetType.Video : previewObject = Instantiate(videoPreviewPrefab); break;
                case AssetType.Sound : previewObject = Instantiate(soundPreviewPrefab); break;
                case AssetType.Model : previewObject = Instantiate(modelPreviewPrefab); break;
                case AssetType.Text: previewObject = Instantiate(textPreviewPrefab); break;
            }

            mask.SetActive(true);
            // Passing false keeps the prefab's local layout values instead of its world position.
            previewObject.transform.SetParent(mask.transform, false);
            // Set before SetFile so that a preview applying an already loaded asset at once passes
            // its current-asset check.
            _currentAsset = asset;
            previewObject.SetFile(asset);
        }

        public void OnModuleEnter()
        {
            if (previewObject != null)
            {
                previewObject.OnModuleEnter();
            }
        }

        public void OnModuleExit()
        {
            if (previewObject != null)
            {
                previewObject.OnModuleExit();
            }
        }
    }
}
