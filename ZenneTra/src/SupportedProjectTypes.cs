// The kinds of project a widget can be placed in.
[System.Flags]
public enum SupportedProjectTypes
{
	AR = 1,
	VR = 2,
	/// <summary>
	/// Flags values combine bitwise, so a widget usable in both kinds of project is AR | VR, which
	/// is 3.
	/// </summary>
	All = AR | VR
}
