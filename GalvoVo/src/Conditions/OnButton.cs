/*
 * Parses the Button socket into a Unity KeyCode at init and fires its action on every
 * MonitorCondition call while that key is held.
 */
using System;
using UnityEngine;

namespace GalvoVo.Conditions {
    public class OnButton : BasicCondition {
        private const string BUTTON = "Button";

        private KeyCode _keyToMonitor;

        public override void InitCondition() {
            base.InitCondition();
            try {
                _keyToMonitor = (KeyCode)Enum.Parse(typeof(KeyCode), parameters.GetSocketData(BUTTON, null));
            }
            catch {
                SystemDialogUtility.SetDialogBox("Error", "Wrong key code at an OnButton node: " + parameters.GetSocketData(BUTTON, null), null, "OK");
            }
        }

        public override bool MonitorCondition() {
            if (_keyToMonitor != KeyCode.None && Input.GetKey(_keyToMonitor)) {
                Console.Log(_keyToMonitor + " pressed", this);
                return DoAction();
            }
            return false;
        }
    }
}
