using System;

/// <summary>
/// Asks the user to confirm: Ok runs onOk, Cancel runs onCancel (either may be null).
/// </summary>
public class ConfirmPopup : PopupBase
{
    private Action _onOk;
    private Action _onCancel;

    public void Setup(Action onOk, Action onCancel)
    {
        _onOk = onOk;
        _onCancel = onCancel;
    }

    public void OnOkClick()
    {
        // Closed before the callback runs.
        Close();
        if (_onOk != null)
            _onOk();
    }

    public void OnCancelClick()
    {
        Close();
        if (_onCancel != null)
            _onCancel();
    }

    public override void Submit()
    {
        // Submit counts as Ok.
        base.Submit();
        OnOkClick();
    }

    /// <summary>Destroys the game object upon hide.</summary>
    public override void Hide()
    {
        // Destroy takes effect at the end of the frame, so code running after Hide still
        // completes.
        Destroy(gameObject);
    }
}
