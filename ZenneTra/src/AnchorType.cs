// Where a 2D widget (or a tooltip) is pinned on the stage; "none" keeps it at the centre.
public enum AnchorType
{
	/// <summary>
	/// As the first member, this is the value of an unset anchor field.
	/// </summary>
	none,
	topLeft,
	top,
	topRight,
	left,
	right,
	bottomLeft,
	bottom,
	bottomRight
}
