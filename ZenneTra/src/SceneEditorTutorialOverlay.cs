using UnityEngine;

/// <summary>
/// The first-time help drawn over the stage of a new project; its close button hides it
/// </summary>
public class SceneEditorTutorialOverlay : MonoBehaviour
{
	/// <summary>
	/// Only deactivates the overlay. It stays in the scene and can be shown again.
	/// </summary>
	public void Close()
	{
		gameObject.SetActive(false);
	}
}
