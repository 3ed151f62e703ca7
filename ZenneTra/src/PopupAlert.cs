using UnityEngine.UI;

/// <summary>
/// A message with an Ok button.
/// </summary>
public class PopupAlert : PopupBase
{
    public Text message;

    public void Setup(string text)
    {
        message.text = text;
    }

    /// <summary>Destroys the game object upon hide.</summary>
    public override void Hide()
    {
        // The alert is destroyed instead of deactivated, so each instance is shown only once.
        Destroy(gameObject);
    }
}
