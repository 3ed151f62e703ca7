/// <summary>
/// Asked when the editor is closed with a project open: save and quit, quit without saving, or cancel (Close).
/// </summary>
public class OnExitSaveDialog : PopupBase
{
    /// <summary>
    /// Shows the OnExitSaveDialog instance registered in OMap through the popup manager.
    /// </summary>
    public static void Open()
    {
        OMap.Get<PopupManager>().ShowPopup(OMap.Get<OnExitSaveDialog>());
    }

    /// <summary>
    /// The dialog closes before the save starts. The handlers are subscribed before SaveProject, so
    /// a completion raised during that call still reaches them. The application quits only from
    /// _OnSaved, so a failed save leaves the editor open.
    /// </summary>
    public void OnSaveClick()
    {
        ProjectManager projectManager = OMap.Get<ProjectManager>();

        Close();
        ViewingYourEntitiWindow.forceHide = true;
        projectManager.onProjectSaveCompletedSuccesfuly += _OnSaved;
        projectManager.onProjectCompletedError += _OnSaveError;
        projectManager.SaveProject();
    }

    public void OnDontSaveClick()
    {
        Close();
        OMap.Get<MainManager>().CloseApplication();
    }

    private void _OnSaved()
    {
        _StopWaiting();
        OMap.Get<MainManager>().CloseApplication();
    }

    /// <summary>
    /// The dialog is already closed, so on an error the user returns to the editor with the project
    /// still open.
    /// </summary>
    private void _OnSaveError(string error)
    {
        _StopWaiting();
    }

    /// <summary>
    /// Both handlers are removed after either outcome, so a later save made elsewhere does not
    /// close the application. Each click on Save therefore adds just one pair of handlers.
    /// </summary>
    private void _StopWaiting()
    {
        OMap.Get<ProjectManager>().onProjectSaveCompletedSuccesfuly -= _OnSaved;
        OMap.Get<ProjectManager>().onProjectCompletedError -= _OnSaveError;
        ViewingYourEntitiWindow.forceHide = false;
    }
}
