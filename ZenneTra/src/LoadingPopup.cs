/*
 * Loading popup whose most recently initialized instance is kept in the static instance property
 * for global access.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingPopup : PopupBase
{
    [Tooltip("Text to be dispalyed on screen while loading")]
    public Text Label;
    public static LoadingPopup  instance { get; private set; }

    public override void Initialize(PopupManager owner, bool ownsFocus = true)
    {
        base.Initialize(owner, ownsFocus);

        instance = this;
    }
}
