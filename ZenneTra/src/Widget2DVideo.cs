/*
 * Provides a 2D video widget that shows the chosen video's thumbnail on its RawImage.
 * RegisterProperties adds transparent and auto play toggles and a video asset picker, then runs
 * UpdateVideoAssets to settle the picker's stored value. Selecting a video asks dataManager for
 * its VideoData. An immediate result updates the thumbnail, while a null result marks the widget
 * not copyable until OnVideoFinishedDownloading supplies the data.
 */
using UnityEngine;
using UnityEngine.UI;

public class Widget2DVideo : Widget2DObject
{
    WidgetProperty_Asset _videoProperty;

    public override string widgetDefaultName { get { return "2D " + OMap.Get<Creator.Localisation.LocalisationDatabase> ().Get ( 29, "Video" ); } }

    public override void RegisterProperties()
    {
        base.RegisterProperties ();

        PropertiesCategoryItem videoProperties = _AddPropertyCategory ( "video", "Video", 29 );
        WidgetProperty_Toggle _transparentProeprty = videoProperties.AddSubItemAsToggle ( "transparent", "Transparent", 373 );
        _transparentProeprty.UpdateValue ( false );
        WidgetProperty_Toggle autoPlay = videoProperties.AddSubItemAsToggle ( "auto play", "Auto play", 374 );
        autoPlay.UpdateValue ( false );
        _videoProperty = videoProperties.AddSubItemAsAsset("video", AssetType.Video, OnVideoSelected);
        // This call comes after the picker is created because UpdateVideoAssets reads
        // _videoProperty.
        UpdateVideoAssets();
    }
    public override void OnDoubleClick()
    {
        base.OnDoubleClick ();
        WidgetProperty_Asset videoProperty = (WidgetProperty_Asset) GetPropertyInCategory ( "video", "video" );
        videoProperty.OpenSelectAssetWindow ();
    }
    public override void UpdateVideoAssets()
    {
        base.UpdateVideoAssets();
        _CleanPropertyIfAssetIsNull ( _videoProperty );

        // A picker waiting for asset processing is refreshed with the library's asset for the id
        // held in mainData.
        if(_videoProperty.waitingForAssetProcess)
        {
            DataAsset updatedAsset = OMap.Get<ZenneTra.Library.LibraryManager> ().GetAsset ( _videoProperty.data.mainData );
            _videoProperty.UpdateValue ( updatedAsset );
        }
    }

    public void OnVideoSelected(DataAsset asset)
    {
        // Clearing the selection returns early, so the last thumbnail stays on the RawImage.
        if(asset == null)
        {
            return;
        }

        DataManager.VideoData videoData = (DataManager.VideoData) dataManager.GetAsset(asset.id, gameObject, OnVideoFinishedDownloading, null, null);

        if(videoData != null)
            ChangeImage(videoData.thumbnail);
        else
            _canBeCopied = false;
    }

    public void OnVideoFinishedDownloading(object asset, object param)
    {
        // If reading gameObject throws because the widget was destroyed while the download was
        // pending, the error is logged and the method returns before touching the RawImage.
        try
        {
            if(gameObject == null)
                Debug.LogError("This line should never execute");
        }
        catch
        {
            Debug.LogError("Game object has been deleted");
            return;
        }

        // The asset is cast to VideoData, and only its thumbnail is shown, not the video itself.
        ChangeImage(((DataManager.VideoData)asset).thumbnail);

        _canBeCopied = true;
    }

    public void ChangeImage(Texture2D tex)
    {
        GetComponent<RawImage>().texture = tex;
    }
}
