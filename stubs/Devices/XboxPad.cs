// Stand-in for an Xbox One controller and its driver (headless: the host holds buttons and tilts sticks; each frame they go to the
// ControllerObject beside it, as HardcodedControllerBehaviour sends SteamVR's Vive buttons).
using System.Collections.Generic;
using System.Linq;
using GalvoVo;
using UnityEngine;

namespace Devices
{
    public class XboxPad : MonoBehaviour
    {
        readonly HashSet<string> held = new HashSet<string>();
        readonly Dictionary<string, Vector2> sticks = new Dictionary<string, Vector2>();
        string[] wasHeld = new string[0];
        ControllerObject controller;

        void Awake()
        {
            controller = GetComponent<ControllerObject>();
            controller.type = "XboxOne";
        }

        void Update()
        {
            foreach (var stick in sticks) controller.SetControllerJoystickAxis(stick.Key, stick.Value);
            foreach (string button in held.Except(wasHeld)) ControllerObject.ControllerButtonDown(controller.type, controller.controllerIndex, button);
            foreach (string button in wasHeld.Except(held)) ControllerObject.ControllerButtonUp(controller.type, controller.controllerIndex, button);
            foreach (string button in held) ControllerObject.ControllerButton(controller.type, controller.controllerIndex, button);
            wasHeld = held.ToArray();
        }

        #region Host
        public void SetButton(string button, bool pressed) { if (pressed) held.Add(button); else held.Remove(button); }
        public void SetStick(string stick, Vector2 axis) { sticks[stick] = axis; }
        #endregion
    }
}
