using UnityEngine;
using ZenneTra.Logic;

/// <summary>
/// The helpers of Utilities that the logic editor and its tooltips use.
/// </summary>
public static partial class Utilities
{
	/// <summary>
	/// The option list of the node library that an options socket's parameter names; a parameter that names none is read as the values themselves, comma-separated.
	/// </summary>
	public static NodeLibraryEnumerable ParseEnumerable(string parameter)
	{
		// The first library option list whose name matches wins. The logic module's library must
		// already be loaded.
		foreach (NodeLibraryEnumerable options in LogicModule.inst.nodeLibrary.loadedLibrary.options)
		{
			if (options.name == parameter)
			{
				return options;
			}
		}
		// The fallback treats the parameter as its own value list, e.g. "low,high" gives the
		// options low and high.
		return new NodeLibraryEnumerable { name = parameter, values = parameter };
	}

	/// <summary>
	/// Places a UI element at a screen position, kept relative to the screen's corner or edge that the anchor names (none: its centre).
	/// </summary>
	public static void SetPositionWithAnchor2D(RectTransform rectTransform, AnchorType anchor, Vector2 screenPosition, Vector2 pivot)
	{
		Vector2 anchorPoint = new Vector2(0.5f, 0.5f);
		switch (anchor)
		{
			case AnchorType.topLeft: anchorPoint = new Vector2(0f, 1f); break;
			case AnchorType.top: anchorPoint = new Vector2(0.5f, 1f); break;
			case AnchorType.topRight: anchorPoint = new Vector2(1f, 1f); break;
			case AnchorType.left: anchorPoint = new Vector2(0f, 0.5f); break;
			case AnchorType.right: anchorPoint = new Vector2(1f, 0.5f); break;
			case AnchorType.bottomLeft: anchorPoint = new Vector2(0f, 0f); break;
			case AnchorType.bottom: anchorPoint = new Vector2(0.5f, 0f); break;
			case AnchorType.bottomRight: anchorPoint = new Vector2(1f, 0f); break;
		}
		rectTransform.anchorMin = anchorPoint;
		rectTransform.anchorMax = anchorPoint;
		rectTransform.pivot = pivot;
		// anchoredPosition is measured from the anchor point, so the anchor's screen position is
		// subtracted. Example: topRight on a 1920 by 1080 screen turns (1900, 1000) into (-20,
		// -80). This holds only when canvas units equal screen pixels.
		rectTransform.anchoredPosition = screenPosition - new Vector2(anchorPoint.x * Screen.width, anchorPoint.y * Screen.height);
	}
}
