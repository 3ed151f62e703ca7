/*
 * Places a non-visual 2D audio widget that configures the AudioSource on its anchor from editable
 * properties. RegisterProperties builds an audio category with a sound asset picker, volume and
 * pitch sliders and an auto play toggle. The slider callbacks write straight to the AudioSource.
 * Picking an asset asks dataManager for the clip. A clip returned at once is applied immediately;
 * otherwise the widget is marked not copyable until OnSoundFinishedDownloading delivers the clip
 * and re-enables copying.
 */
using UnityEngine;

public class Widget2DSound : Widget2DObject
{
    WidgetProperty_Asset _soundProperty;

    public override string widgetDefaultName { get { return "2D " + OMap.Get<Creator.Localisation.LocalisationDatabase> ().Get ( 30, "Sound" ); } }

    public override WidgetBase.PropertiesFlags propertiesFlags { get { return WidgetBase.PropertiesFlags.noRotation | WidgetBase.PropertiesFlags.noScale; } }
    public override bool isDisplayableObject { get { return false; } }

    public override void RegisterProperties()
    {
        base.RegisterProperties ();

        PropertiesCategoryItem audioProperties = _AddPropertyCategory ( "audio", "Audio", 388 );

        // The picker is kept in a field so UpdateSoundAssets can refresh it later without looking
        // it up by category and name.
        _soundProperty = audioProperties.AddSubItemAsAsset ( "sound", AssetType.Sound, OnSoundSelected );
        WidgetProperty_Slider volumeSlider = audioProperties.AddSubItemAsSlider ( "volume", "Volume", 375, 0.0f, 1.0f, 0.5f, OnVolumeChange );
        WidgetProperty_Slider pitchSlider = audioProperties.AddSubItemAsSlider ( "pitch", "Pitch", 376, -2.0f, 2.0f, 1.0f, OnPitchChange );
        // The sliders are set to volume 0.5 and pitch 1.0, the same defaults passed when they were
        // created.
        volumeSlider.UpdateValue ( 0.5f );
        pitchSlider.UpdateValue ( 1.0f );
        WidgetProperty_Toggle autoPlay = audioProperties.AddSubItemAsToggle ( "auto play", "Auto play", 374 );
        autoPlay.UpdateValue ( false );
    }

    public override void OnDoubleClick()
    {
        base.OnDoubleClick ();
        WidgetProperty_Asset imageProperty = ( WidgetProperty_Asset ) GetPropertyInCategory ( "audio", "sound" );
        imageProperty.OpenSelectAssetWindow ();
    }

    public override void UpdateSoundAssets()
    {
        base.UpdateSoundAssets ();
        _CleanPropertyIfAssetIsNull ( _soundProperty );

        // When the picker is flagged as waiting for asset processing, the asset is fetched again
        // from the library by the id stored in mainData and pushed back into the property.
        if ( _soundProperty.waitingForAssetProcess )
        {
            DataAsset updatedAsset = OMap.Get<ZenneTra.Library.LibraryManager> ().GetAsset ( _soundProperty.data.mainData );
            _soundProperty.UpdateValue ( updatedAsset );
        }
    }

    public void OnSoundSelected(DataAsset asset)
    {
        // A null asset becomes a null id, which is still passed on to GetAsset.
        string assetID = (asset == null) ? null : asset.id;

        // A non-null clip is used at once. A null result leaves the current clip in place and
        // clears _canBeCopied, so the clip is applied when the download callback arrives.
        AudioClip audio = (AudioClip) dataManager.GetAsset(assetID, gameObject, OnSoundFinishedDownloading, null, null);

        if(audio != null)
            ChangeSound ( audio );
        else
            _canBeCopied = false;
    }

    public void OnPlayButtonPressed( object propertyOBJ )
    {
        // Play is skipped while no clip is assigned, for example while the selected sound is still
        // downloading.
        if ( anchor.GetComponent<AudioSource>().clip != null )
            anchor.GetComponent<AudioSource> ().Play ();
    }

    public void OnPitchChange( float val )
    {
        anchor.GetComponent<AudioSource> ().pitch = val;
    }

    public void OnVolumeChange( float val )
    {
        AudioSource audio = anchor.GetComponent<AudioSource> ();
        audio.volume = val;
    }

    public void OnSoundFinishedDownloading(object asset, object param)
    {
        ChangeSound((AudioClip)asset);
        _canBeCopied = true;
    }

    public void ChangeSound( AudioClip clip )
    {
        // A spatialBlend of 0 makes the AudioSource fully 2D, so playback ignores the anchor's
        // position.
        anchor.GetComponent<AudioSource>().spatialBlend = 0;
        anchor.GetComponent<AudioSource>().clip = clip;
    }
}
