using UnityEngine;

public class TutorialNextButton : MonoBehaviour 
{
    /// <summary>
    /// Invoked when the next button is clicked
    /// </summary>
    public void OnClick()
    {
        // Ends the tutorial's wait for the next stage.
        TutorialManager.instance.StopWaitingForNextStage();
    }
}
