using UnityEngine;

/// <summary>
/// A horizontal progress bar: the fill stretches from the left edge to the share of the bar done.
/// </summary>
public class ProgressBar : MonoBehaviour
{
	public RectTransform fill;

	public void UpdateProgress(float progress)
	{
		fill.anchorMin = new Vector2(0f, fill.anchorMin.y);
		// Clamping keeps the fill inside the bar: 1.5 fills it fully and -0.2 leaves it empty.
		fill.anchorMax = new Vector2(Mathf.Clamp01(progress), fill.anchorMax.y);
	}
}
