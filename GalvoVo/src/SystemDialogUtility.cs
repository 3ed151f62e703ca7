using System;

namespace GalvoVo
{
    // Shows a one-button system dialog through PlatformManager.NativeHandler; without one it logs the dialog and answers as if its button was pressed.
    public static class SystemDialogUtility
    {
        public static void SetDialogBox(string title, string message, Action<bool> callback = null, string button = "OK")
        {
            // The dialog is logged every time, even when a native alert is also shown.
            Console.ConsoleLog("[" + title + "] " + message + " (" + button + ")");

            if (PlatformManager.NativeHandler != null)
            {
                PlatformManager.NativeHandler.ShowAlert(title, message, callback, button);
            }
            else if (callback != null)
            {
                // With no native handler, the callback runs right away with true, before
                // SetDialogBox returns.
                callback(true);
            }
        }
    }
}
