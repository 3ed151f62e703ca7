/*
 * Shows a text asset in the library preview, filling the text field either at once or when the
 * download handler is called for the file still being previewed.
 */
using UnityEngine.UI;

namespace ZenneTra.Library
{
    public class TextPreview : PreviewBase
    {
        public Text textField;

        public TextPreview() : base()
        {
        }

        public override void SetFile(DataAsset file)
        {
            base.SetFile(file);
            string text = (string)DataManager.instance.GetAsset(file.id, gameObject, OnTextDownloaded, UpdateProgressBar, file.id);
            if (text != null)
            {
                OnTextDownloaded(text, file.id);
            }
        }

        public void OnTextDownloaded(object asset, object param)
        {
            if (Preview.instance.currentAsset.id != (string)param)
            {
                return;
            }
            textField.text = (string)asset;
        }
    }
}
