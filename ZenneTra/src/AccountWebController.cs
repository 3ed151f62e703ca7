using System;
using UnityEngine;

public class AccountWebController : WebControllerBase
{
    #region Editor
    [SerializeField]
    private string changePasswordURL;
    #endregion Editor

    #region Public Methods
    /// <summary>
    /// Changes the signed-in user's password; an empty answer means success, otherwise it holds the error message.
    /// </summary>
    public CommunicationManager.Request ChangePassword(string currentPassword, string newPassword, Action<WWW> onComplete)
    {
        WWWForm form = _comManager.GetForm();

        form.AddField("OldPassword", currentPassword);
        form.AddField("NewPassword", newPassword);
        // The same new password is sent as its confirmation, since the caller gives it only once.
        form.AddField("ConfirmPassword", newPassword);

        // Sent as an authorized request to the service URL joined with changePasswordURL.
        return _comManager.AuthorizedZenneTraRequest(_serviceURL + "/" + changePasswordURL, form, onComplete);
    }
    #endregion Public Methods
}
