/*
 * Shows an image asset in the preview pane. SetFile asks DataManager for the texture and shows it
 * at once if it is already loaded, or the shared loading texture if not. OnImageDownloaded later
 * swaps in the downloaded texture.
 */
using UnityEngine;

namespace ZenneTra.Library
{
    public class ImagePreview : PreviewBase
    {
        public ImagePreview() : base()
        {
        }

        public override void SetFile(DataAsset file)
        {
            base.SetFile(file);
            Texture2D texture = (Texture2D)DataManager.instance.GetAsset(file.id, gameObject, OnImageDownloaded, UpdateProgressBar, file.id);
            if (texture != null)
            {
                _SetDisplayTexture(texture);
            }
            else
            {
                _SetDisplayTexture(Preview.instance.loadingTex);
            }
        }

        public virtual void OnImageDownloaded(object asset, object param)
        {
            // The file id is passed as the callback parameter, so a download for an asset the user
            // has since moved away from is dropped instead of replacing the current preview.
            if (Preview.instance.currentAsset.id != (string)param)
            {
                return;
            }
            _SetDisplayTexture((Texture2D)asset);
        }
    }
}
