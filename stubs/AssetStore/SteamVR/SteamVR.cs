// Stand-in for the SteamVR Unity plugin's legacy controller API (SteamVR_Controller, SteamVR_TrackedObject) (headless: no headset; the host sets what each device reports, and each device samples it once a frame as SteamVR does).
using System.Collections.Generic;
using UnityEngine;
using Valve.VR;

namespace Valve.VR
{
    public enum EVRButtonId { k_EButton_SteamVR_Touchpad = 32, k_EButton_SteamVR_Trigger = 33 }
    public enum ETrackedDeviceClass { Invalid = 0, Controller = 2 }
}

/// <summary>
/// In this stub the component only holds its index, while SteamVR's SteamVR_TrackedObject also
/// moves its object to the device's tracked pose each frame.
/// </summary>
public class SteamVR_TrackedObject : MonoBehaviour
{
    public enum EIndex { None = -1, Hmd = 0 }

    public EIndex index;
}

public class SteamVR_Controller
{
    public class ButtonMask
    {
        public const ulong System = 1ul << 0, ApplicationMenu = 1ul << 1, Grip = 1ul << 2;
        public const ulong Touchpad = 1ul << (int)EVRButtonId.k_EButton_SteamVR_Touchpad, Trigger = 1ul << (int)EVRButtonId.k_EButton_SteamVR_Trigger;
    }

    public enum DeviceRelation { First }

    public class Device
    {
        ulong pressed, touched, prevPressed, prevTouched;
        int frame = -1;

        public bool GetPress(ulong mask) { Update(); return (pressed & mask) != 0; }
        public bool GetPressDown(ulong mask) { Update(); return (pressed & mask) != 0 && (prevPressed & mask) == 0; }
        public bool GetPressUp(ulong mask) { Update(); return (pressed & mask) == 0 && (prevPressed & mask) != 0; }
        public bool GetTouch(ulong mask) { Update(); return (touched & mask) != 0; }
        public bool GetTouchDown(ulong mask) { Update(); return (touched & mask) != 0 && (prevTouched & mask) == 0; }
        public bool GetTouchUp(ulong mask) { Update(); return (touched & mask) == 0 && (prevTouched & mask) != 0; }
        public Vector2 GetAxis(EVRButtonId buttonId) { return axes.TryGetValue(buttonId, out Vector2 v) ? v : Vector2.zero; }

        void Update()
        {
            if (frame == Time.frameCount) return;
            frame = Time.frameCount;
            prevPressed = pressed;
            prevTouched = touched;
            pressed = pressedButtons;
            touched = touchedButtons;
        }

        #region Host
        // What the hardware reports: the device's class (Invalid: nothing at this index), buttons held and touched (ButtonMask bits), axes and pose velocities.
        public ETrackedDeviceClass deviceClass;
        public ulong pressedButtons, touchedButtons;
        public readonly Dictionary<EVRButtonId, Vector2> axes = new Dictionary<EVRButtonId, Vector2>();
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        #endregion
    }

    static readonly Device[] devices = new Device[16];

    public static Device Input(int deviceIndex) { return devices[deviceIndex] ?? (devices[deviceIndex] = new Device()); }

    /// <summary>
    /// In this stub the relation is ignored and the lowest matching index other than relativeTo is
    /// returned, which is what First gives in SteamVR.
    /// </summary>
    public static int GetDeviceIndex(DeviceRelation relation, ETrackedDeviceClass deviceClass, int relativeTo = -1)
    {
        for (int i = 0; i < devices.Length; i++)
            if (i != relativeTo && Input(i).deviceClass == deviceClass) return i;
        return -1;
    }
}
