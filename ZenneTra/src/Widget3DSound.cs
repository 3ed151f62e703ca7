/*
 * Turns a scene object into a positional sound whose settings live in an "audio" property
 * category. Volume, pitch and range handlers write straight to the AudioSource on the anchor.
 * Range also scales a sphere that is visible only while the widget is selected. Picking an asset
 * runs OnSoundSelected, which asks the data manager for the clip; if the clip is not ready yet,
 * the widget cannot be copied until OnSoundFinishedDownloading assigns it. UpdateSoundAssets looks
 * the stored id up again while the library is still processing that asset.
 */
using UnityEngine;
using UnityEngine.UI;
using Creator.Localisation;

public class Widget3DSound : Widget3DObject {
    //soundSource is the anchor
    public GameObject rangeSphere;

    /// <summary>
    /// Kept as a field so UpdateSoundAssets can check and refresh the chosen asset whenever it
    /// runs.
    /// </summary>
    private WidgetProperty_Asset _soundProperty;

    public Widget3DSound() {

    }

    public override string widgetDefaultName {
        get {
                return "3D "+OMap.Get<LocalisationDatabase>().Get(30, "Sound", -1);
        }
    }

    public override PropertiesFlags propertiesFlags {
        get {
                return PropertiesFlags.noAnchor | PropertiesFlags.noRotation | PropertiesFlags.noScale;
        }
    }

    public override void RegisterProperties() {
        base.RegisterProperties();

        PropertiesCategoryItem audioCat = _AddPropertyCategory("audio", "Audio", 388);
        _soundProperty = audioCat.AddSubItemAsAsset("sound", AssetType.Sound, OnSoundSelected);

        // Runs the asset check as soon as the sound property exists; the same override runs again
        // later whenever sound assets are refreshed.
        UpdateSoundAssets();

        WidgetProperty_Slider volumeSlider = audioCat.AddSubItemAsSlider("volume", "Volume", 375, 0f, 1f, 0.5f, OnVolumeChange);
        WidgetProperty_Slider pitchSlider = audioCat.AddSubItemAsSlider("pitch", "Pitch", 376, -2f, 2f, 1f, OnPitchChange);
        WidgetProperty_TextField rangeText = audioCat.AddSubItemAsTextField("range", "Range", 377, _OnRangeChangePropertyWrapper);

        // Seeds the fields with volume 0.5, pitch 1 and range "1", matching the slider defaults
        // given above.
        volumeSlider.UpdateValue(0.5f);
        pitchSlider.UpdateValue(1f);
        rangeText.UpdateValue("1");
        // Auto play gets no change callback here, so its value lives only in the property data.
        WidgetProperty_Toggle autoPlaytoggle = audioCat.AddSubItemAsToggle("auto play", "Auto play", 374);
        autoPlaytoggle.UpdateValue(false);
    }
        
    public override void OnDoubleClick() {
        base.OnDoubleClick();

        // The category and key must match those used in RegisterProperties, or the cast gets no
        // sound property to open.
        WidgetProperty_Asset audioProperty = (WidgetProperty_Asset)GetPropertyInCategory("audio", "sound");
        audioProperty.OpenSelectAssetWindow();
    }

    public override void UpdateSoundAssets() {
        base.UpdateSoundAssets();

        _CleanPropertyIfAssetIsNull(_soundProperty);

        // Only while the property is flagged as waiting does it fetch the asset again by its
        // stored id. Passing that asset to UpdateValue clears the flag once the asset reports
        // readyToUse.
        if (_soundProperty.waitingForAssetProcess) {
            DataAsset dataAsset = OMap.Get<ZenneTra.Library.LibraryManager>().GetAsset(_soundProperty.data.mainData);
            _soundProperty.UpdateValue(dataAsset);
        }
    }

    public void OnSoundSelected(DataAsset val) {
        // A cleared selection becomes a null id, which is still handed to the data manager.
        string soundID = val == null ? null : val.id;
        // If the clip is not available yet, OnSoundFinishedDownloading is the callback that
        // assigns it when it arrives.
        AudioClip sound = (AudioClip)dataManager.GetAsset(soundID, gameObject, OnSoundFinishedDownloading);

        if (sound != null)
            ChangeSound(sound);
        else
            _canBeCopied = false;
    }

    public override void DisplayAsSelected() {
        rangeSphere.SetActive(true);
    }

    public override void DisplayUnselected() {
        rangeSphere.SetActive(false);
    }

    public void OnPlayButtonPressed(object propertyOBJ) {
        // Does nothing when no clip has been assigned yet.
        if (anchor.GetComponent<AudioSource>().clip != null) {
            anchor.GetComponent<AudioSource>().Play();
        }
    }

    public void OnPitchChange(float val) {
        anchor.GetComponent<AudioSource>().pitch = val;
    }

    /// <summary>
    /// Adapts the text field's (value, param) callback signature to OnRangeChange.
    /// </summary>
    private void _OnRangeChangePropertyWrapper(string val, object param) {
        OnRangeChange(val);
    }

    public void OnRangeChange(object val) {
        string valString = (string)val;
        // Clearing the field resets the range to 1 instead of leaving the old value.
        if (valString == string.Empty)
            valString = "1";
        float outVal;
        // Text that does not parse leaves both minDistance and the sphere untouched; "2.5" sets
        // minDistance to 2.5 and the sphere scale to (2.5, 2.5, 2.5).
        if (float.TryParse(valString, out outVal)) {
            anchor.GetComponent<AudioSource>().minDistance = outVal;
            rangeSphere.transform.localScale = new Vector3(outVal, outVal, outVal);
        }
    }

    public void OnVolumeChange(float val) {
        AudioSource aud = anchor.GetComponent<AudioSource>();
        aud.volume = val;
    }

    /// <summary>
    /// The data manager passes the loaded asset as an object; it is cast to AudioClip here.
    /// </summary>
    public void OnSoundFinishedDownloading(object asset, object param) {
        ChangeSound((AudioClip)asset);
        _canBeCopied = true;
    }

    /// <summary>
    /// Only swaps the clip; playback is not started.
    /// </summary>
    public void ChangeSound(AudioClip clip) {
        anchor.GetComponent<AudioSource>().clip = clip;
    }
}
