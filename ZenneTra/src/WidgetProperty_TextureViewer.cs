/*
 * Shows a texture, or a camera's render texture, in the property panel and lets the user type a
 * width and height to set its display aspect ratio. SetAspectRatio resizes the image and this
 * item, refreshes the surrounding list and scroll view, and, when a camera was given, gives that
 * camera a new render texture of the new size. Its data is left empty and it is marked not
 * serializable, so it is not saved with the widget.
 */
using UnityEngine;
using UnityEngine.UI;
using ZenneTra;
using ZenneTra.Serialization;

public class WidgetProperty_TextureViewer : WidgetProperty_Base
{
	[Tooltip("Raw image UI to display the texture")]
	public RawImage texImage;

	[Tooltip("Input field for width")]
	public InputField wField;

	[Tooltip("Input field for height")]
	public InputField hField;

	[Tooltip("parent for all the custom aspect ratio UI")]
	public RectTransform customAspectBar;


	bool _allowUserToPickRatio;
	float _aspectRatio;

	Camera _rtCamera;

	public WidgetProperty_TextureViewer()
	{
	}

	public override PropertySubItemType propertyType {
		get {
			return PropertySubItemType.textureViewer;
		}
	}

	public void Initialize(string propertyName, Texture tex, bool allowUserToPickRatio = true)
	{
		_propertyName = propertyName;
		_data = new PropertyData(string.Empty, null);
		_isSerializeable = false;
		_allowUserToPickRatio = allowUserToPickRatio;

		customAspectBar.gameObject.SetActive(allowUserToPickRatio);

		SetTexture(tex);
	}

	public void InitializeWithCameraRenderTexture(string propertyName, Camera cam, bool allowUserToPickRatio = true)
	{
		_propertyName = propertyName;
		_data = new PropertyData(string.Empty, null);
		_isSerializeable = false;
		_allowUserToPickRatio = allowUserToPickRatio;
		
		// Kept so SetAspectRatio can give this camera a render texture matching the displayed
		// size.
		_rtCamera = cam;

		customAspectBar.gameObject.SetActive(allowUserToPickRatio);

		SetTexture(cam.targetTexture);
	}

	public void SetTexture(Texture tex)
	{
		texImage.texture = tex;
		int maxWidth = (int)(100f * ((float)Screen.width / (float)Screen.height));
		int maxHeight = 100;

		if(tex.width > maxWidth || tex.height > maxHeight)
		{
			float scaleX = tex.width - maxWidth;
			float scaleY = tex.height - maxHeight;
		}
	}

	public void OnAspectRatioFieldChange()
	{
		// Both fields must hold positive numbers, or the ratio stays unchanged; for example 16 and
		// 9 give about 1.78.
		if(string.IsNullOrEmpty(wField.text) || string.IsNullOrEmpty(hField.text))
		{
			return;
		}

		float newWidth, newHeight;
		if(!float.TryParse(wField.text, out newWidth) || !float.TryParse(hField.text, out newHeight))
		{
			return;
		}

		if(newWidth <= 0 || newHeight <= 0)
		{
			return;
		}

		SetAspectRatio(newWidth / newHeight);
	}

	public void SetAspectRatio(float aspectRatio)
	{
		// Ratios outside 0.02 to 50 are ignored. The width stays that of the image and the height
		// follows from it: 200 wide at 1.6 gives 125, and a result under 1 becomes 1.
		if(aspectRatio > 50f || aspectRatio < 0.02f)
		{
			return;
		}

		_aspectRatio = aspectRatio;
		int width = (int)texImage.GetComponent<RectTransform>().rect.width;
		int height = (int)(width / aspectRatio);

		if(height <= 0)
		{
			height = 1;
		}

		texImage.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);
		customAspectBar.anchoredPosition = new Vector2(0, -height);

		// The extra 30 units leave room for the aspect bar placed under the image.
		transform.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height + 30);
		transform.parent.GetComponent<ListGUI>().Refresh();

		ScrollRect scrollRect = transform.parent.parent.parent.parent.GetComponent<ScrollRect>();

		RectTransform t = scrollRect.content;
		scrollRect.content = null;
		scrollRect.content = t;

		if(_rtCamera != null)
		{
			// The old texture is released only after the camera already targets the new one.
			RenderTexture rt = _rtCamera.targetTexture;

			_rtCamera.targetTexture = new RenderTexture(width, height, 24);
			_rtCamera.targetTexture.Create();

			rt.Release();

			texImage.texture = _rtCamera.targetTexture;
		}
	}


}
