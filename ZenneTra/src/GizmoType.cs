// The transform tool the scene editor's gizmo works as.
public enum GizmoType
{
	/// <summary>
	/// Translation is the first member, so it is the default value.
	/// </summary>
	Translation,
	Rotation,
	Scale
}
