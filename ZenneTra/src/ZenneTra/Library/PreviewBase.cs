/*
 * Base for the type-specific preview components. It holds the UI references a preview may use,
 * records the asset in SetFile and supplies a progress callback for downloads. It also fits a
 * texture into the preview area while keeping its aspect ratio. Module enter and exit hooks are
 * empty for subclasses to override.
 */
using UnityEngine;
using UnityEngine.UI;
using ZenneTra.GUI;

namespace ZenneTra.Library
{
    public abstract class PreviewBase : MonoBehaviour
    {
        public RectTransform previewArea;
        public RawImage displayImage;
        public AudioSource audioSource;
        public ProgressBar progressBar;

        public DataAsset currentAsset;

        /// <summary>
        /// The space a displayed texture may fill, read from the current rect of previewArea.
        /// </summary>
        public Vector2 maxsize 
        { 
            get 
            {
                Rect bla = previewArea.rect;
                return new Vector2(bla.width, previewArea.rect.height); 
            } 
        }

        public virtual void SetFile(DataAsset file)
        {
            currentAsset = file;
        }

        public virtual void OnModuleEnter()
        {
        }

        public virtual void OnModuleExit()
        {
        }

        /// <summary>
        /// Matches the progress callback shape that DataManager.GetAsset takes; the parameter is
        /// ignored.
        /// </summary>
        public void UpdateProgressBar(float progress, object param)
        {
            progressBar.UpdateProgress(progress);
        }

        /// <summary>
        /// The scale is 1 unless the texture exceeds the area. If one side exceeds, that side's
        /// ratio is used; if both do, the smaller of the two is used. For example, an 800×400 image
        /// in a 400×300 area gives ratios 0.5 and 0.75, so it is shown at 400×200. Smaller images
        /// are never enlarged, a null texture gets zero size, and nothing happens without
        /// displayImage.
        /// </summary>
        protected void _SetDisplayTexture(Texture newImage)
        {
            if (displayImage == null)
            {
                return;
            }
            displayImage.texture = newImage;
            float ratio = 1;
            if (newImage != null)
            {
                if (newImage.width > maxsize.x)
                {
                    ratio = maxsize.x / newImage.width;
                }
                if (newImage.height > maxsize.y)
                {
                    ratio = maxsize.y / newImage.height;
                }
                if (newImage.width > maxsize.x && newImage.height > maxsize.y)
                {
                    if (maxsize.y / newImage.height <= maxsize.x / newImage.width)
                    {
                        ratio = maxsize.y / newImage.height;
                    }
                    else
                    {
                        ratio = maxsize.x / newImage.width;
                    }
                }
            }
            if (newImage == null)
            {
                displayImage.rectTransform.sizeDelta = Vector2.zero;
            }
            else

            {
                displayImage.rectTransform.sizeDelta = new Vector2(newImage.width, newImage.height) * ratio;
            }
        }
    }
}
