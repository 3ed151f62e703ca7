/*
 * Checks the window every frame, keeping it at least 920 by 680 and switching to the last entry of
 * Screen.resolutions on entering fullscreen. On leaving fullscreen it restores the windowed size
 * it stored earlier. Ctrl+Alt+Shift+F toggles a canvas scaler and saves the choice to PlayerPrefs.
 * Each frame is compared with the size and fullscreen state recorded at the end of the previous
 * frame. OnChanged fires for size changes and forced resolutions, and OnChanged4K fires for the
 * scaler toggle.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Runtime.CompilerServices;

/// <summary>
/// Makes sure that that the application resolution is at least 920 x 680.
/// </summary>
public class ResolutionEnforcer : MonoBehaviour {
    public event System.Action OnChanged;
    public event System.Action OnChanged4K;
    protected void InvokeOnChanged() {
        if (OnChanged != null) { OnChanged(); }
    }
    protected void InvokeOnChanged4K() {
        if (OnChanged4K != null) { OnChanged4K(); }
    }

    public const int MINIMUM_WIDTH = 920;
    public const int MINIMUM_HEIGHT = 680;

    private Resolution _enforcedResolution;
    private bool _isEnforceResolutionRequired;

    private bool _lastFullScreen;
    private int _lastWidth;
    private int _lastHeight;
    private Resolution _lastWindowedResolution;

    /// <summary>
    /// PlayerPrefs key under which 1 means the canvas scaler was left enabled and 0 means disabled.
    /// </summary>
    public string HIGH_RES_SUPPORT_KEY = "HI_RES_ENABLED";

    void Start() {
    }

    void Update() {
        if (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt))
            if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
                    if (Input.GetKeyDown(KeyCode.F)) {
                        Debug.Log("4k");
                        UnityEngine.UI.CanvasScaler scaler = OMap.Get<UnityEngine.UI.CanvasScaler>();
                        scaler.enabled = !scaler.enabled;
                        PlayerPrefs.SetInt(HIGH_RES_SUPPORT_KEY, scaler.enabled ? 1 : 0);
                        InvokeOnChanged4K();
                        Debug.Log(scaler.enabled);
                    }

        // Fires on any size change since the last frame, including a user resize, and may fire
        // again below in the same frame.
        if (Screen.width != _lastWidth || Screen.height != _lastHeight) {
            InvokeOnChanged();
        }

        _isEnforceResolutionRequired = false;
        _enforcedResolution.width = Screen.width;
        _enforcedResolution.height = Screen.height;

        // Each axis is raised on its own; for example, 800 by 900 becomes 920 by 900.
        if (Screen.width < MINIMUM_WIDTH) {
            _isEnforceResolutionRequired = true;
            _enforcedResolution.width = MINIMUM_WIDTH;
        }

        if (Screen.height < MINIMUM_HEIGHT) {
            _isEnforceResolutionRequired = true;
            _enforcedResolution.height = MINIMUM_HEIGHT;
        }

        if (_isEnforceResolutionRequired == true) {
            Screen.SetResolution(_enforcedResolution.width, _enforcedResolution.height, Screen.fullScreen);
            InvokeOnChanged();
        }

        // Enforce fullscreen when in fullscreen mode
        if (Screen.fullScreen == true) {
            if (_lastFullScreen == false) {
                // On entering fullscreen, last frame's windowed size is stored so it can be
                // restored later.
                _lastWindowedResolution.width = _lastWidth;
                _lastWindowedResolution.height = _lastHeight;

                Resolution resolution = Screen.resolutions[Screen.resolutions.Length - 1];
                Screen.SetResolution(resolution.width, resolution.height, Screen.fullScreen);
                InvokeOnChanged();
            }
        }

        // Enforce stored resolution when in windowed mode
        else {
            if (_lastFullScreen == true) {
                // A stored size of zero or less, meaning none was recorded, falls back to the
                // minimum.
                _enforcedResolution.width = _lastWindowedResolution.width <= 0 ? MINIMUM_WIDTH : _lastWindowedResolution.width;
                _enforcedResolution.height = _lastWindowedResolution.height <= 0 ? MINIMUM_HEIGHT : _lastWindowedResolution.height;

                _lastWindowedResolution.width = Screen.width;
                _lastWindowedResolution.height = Screen.height;

                Screen.SetResolution(_enforcedResolution.width, _enforcedResolution.height, Screen.fullScreen);
                InvokeOnChanged();
            }
        }

        _lastFullScreen = Screen.fullScreen;
        _lastWidth = Screen.width;
        _lastHeight = Screen.height;
    }
}
