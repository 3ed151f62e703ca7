/*
 * One tile in the image target library. Initialize binds a TargetImage, shows its ranking as
 * stars, asks the library for its texture and derives a status from the target's status string.
 * Clicks select the tile in the parent library, and the delete button removes it, asking for
 * confirmation first when projects use the target.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Creator.Localisation;

namespace ZenneTra.ImageTargetLibrary
{
    public class ImageTargetLibraryElement : MonoBehaviour
    {
        public enum Status
        {
            downloading,
            uploading,
            processing,
            readyForUse,
            error
        }

        [SerializeField]
        private Image _highlighter;
        [SerializeField]
        private RawImage _displayImage;
        [SerializeField]
        private HorizontalLayoutGroup _starsParent;
        [SerializeField]
        private Button _deleteButton;
        [SerializeField]
        private Text _statusText;
        [SerializeField]
        private GameObject _loadingClock;

        public TargetImage data;

        /// <summary>
        /// Initialize sets this to downloading, then to processing or error depending on the
        /// target's status string.
        /// </summary>
        private Status _status;
        private ImageTargetLibrary _parentLibrary;

        public Status status
        {
            get { return _status; }
        }

        public Texture2D currentTexture
        {
            get { return _displayImage.texture as Texture2D; }
        }

        public bool highlighted
        {
            set { _highlighter.gameObject.SetActive(value); }
        }

        public void Initialize(ImageTargetLibrary parentLibrary, TargetImage data)
        {
            _parentLibrary = parentLibrary;
            this.data = data;

            SetStars(data.Ranking.HasValue ? data.Ranking.Value : 0);

            _status = Status.downloading;
            // The request goes to the library registered in OMap rather than to parentLibrary;
            // SetImage receives the texture.
            OMap.Get<ImageTargetLibrary>().RequestImageTargetTexture(data, SetImage);

            // Compared in lower case, so "Processing" and "PROCESSING" both match. Any other value
            // leaves the status as downloading and the stars at the ranking.
            string dataStatus = data.Status.ToLower();
            if (dataStatus == "processing")
            {
                _status = Status.processing;
                // A target still being processed cannot be deleted from this tile, and its stars
                // are cleared.
                _deleteButton.gameObject.SetActive(false);
                _statusText.text = "Processing...";
                SetStars(0);
            }
            else if (dataStatus == "error")
            {
                _status = Status.error;
                _statusText.text = "Error";
                SetStars(0);
            }
        }

        public void SetImage(Texture2D image)
        {
            // Any exception here is discarded. For example, a null image fails at image.width
            // after the clock is hidden and the texture is cleared.
            try
            {
                _loadingClock.SetActive(false);
                _displayImage.gameObject.SetActive(true);
                _displayImage.texture = image;

                Vector2 imageSize = new Vector2(image.width, image.height);
                // The display size is the image size passed through Utilities.LimitVectorSize with
                // 146 and 96.
                _displayImage.GetComponent<RectTransform>().sizeDelta = Utilities.LimitVectorSize(imageSize, 146f, 96f);
            }
            catch
            {
            }
        }

        public void SetStars(int numberOfStars)
        {
            Transform stars = _starsParent.transform;
            // Shows the first numberOfStars children. With five children, 3 shows children 0 to 2
            // and hides 3 and 4; zero or a negative count hides all of them.
            for (int i = 0; i < stars.childCount; i++)
            {
                stars.GetChild(i).gameObject.SetActive(i < numberOfStars);
            }
        }

        public void OnClick()
        {
            _parentLibrary.SelectImageTargetElement(this);
            Debug.Log(data.ObjectStorageId);
        }

        public void OnDeleteButtonClick()
        {
            // Only the Yes choice deletes; No has no callback, so the target stays.
            if (data.ProjectList.Count > 0)
            {
                LocalisationDatabase localisation = OMap.Get<LocalisationDatabase>();
                OMap.Get<PopupManager>().ShowBinaryChooseDialog(
                    localisation.Get(226, "Warning"),
                    localisation.Get(225, "This image target is associated with at least one project. Are you sure you want to delete it?"),
                    localisation.Get(209, "Yes"),
                    localisation.Get(210, "No"),
                    param => _parentLibrary.DeleteImageTarget(this));
            }
            else
            {
                _parentLibrary.DeleteImageTarget(this);
            }
        }
    }
}
