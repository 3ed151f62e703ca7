/*
 * Shows a chosen image asset on a 2D stage widget through its RawImage and registers an image
 * asset property that opens the asset picker on double-click. Selecting an asset first shows a
 * loading texture, then shows either the default image or the asset when it is already available.
 * Otherwise it waits for the download callback, and until that callback runs the widget is marked
 * as not copyable.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using ZenneTra.Serialization;
using Creator.Localisation;

public class Widget2DImage : Widget2DObject {
  protected WidgetProperty_Asset imageProperty;

  public override string widgetDefaultName {
    get {
      return "2D " + OMap.Get<LocalisationDatabase> ().Get (28, "Image");
    }
  }

  private string _textureID;
  public Texture2D defaultImage;

  public override void RegisterProperties () {
    base.RegisterProperties ();


    var imageCategory = _AddPropertyCategory ("image", "Image", 28);
    imageProperty = imageCategory.AddSubItemAsAsset ("image", AssetType.Image, (val) => OnImageSelected (val));

    UpdateImageAssets ();
  }

  public override void OnDoubleClick () {
    base.OnDoubleClick ();
    (GetPropertyInCategory("image","image") as WidgetProperty_Asset).OpenSelectAssetWindow ();
  }

  public override void UpdateImageAssets () {
    base.UpdateImageAssets ();
    _CleanPropertyIfAssetIsNull (imageProperty);
  }

  /// <summary>
  /// An empty id shows defaultImage; an id whose texture isn't loaded yet leaves the loading
  /// texture in place.
  /// </summary>
  public void OnImageSelected (DataAsset val) {
    _textureID = val == null ? null : val.id;
    ChangeImage (dataManager.loadingMaterial2D);
    var image = (Texture2D)dataManager.GetAsset (_textureID, gameObject, OnImageFinishedDownloading);
    if (string.IsNullOrEmpty (_textureID)) {
      ChangeImage (defaultImage);
    } else if (!string.IsNullOrEmpty (_textureID) && image != null) {
      ChangeImage (image);
    } else {
      _canBeCopied = false;
    }
  }

  public void OnImageFinishedDownloading (object asset, object param) {
    try {
      if (gameObject == null) {
        Debug.LogError ("This line should never execute");
      }
    } catch {
      Debug.LogError ("Game object has been deleted");
      return;
    }
    ChangeImage ((Texture2D)asset);
    _canBeCopied = true;
  }

  /// <summary>
  /// A null texture falls back to defaultImage.
  /// </summary>
  public void ChangeImage (Texture2D image) {
    if (image == null)
      image = defaultImage;

    GetComponent<RawImage> ().texture = image;
  }
}
