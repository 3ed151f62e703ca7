/*
 * Declares the app's enumerations for delays, engine activity, dialogs, assets, sockets, project
 * kinds, property editors, log levels, node kinds, post effects and video playback.
 */
namespace GalvoVo
{
	#region AppEnums

	public enum DelayType
	{
		Time,
		Animation,
		Movement,
		Rotation,
		Scale
	}

	public enum EngineActivityStatus
	{ 
		Initializing,
		Idle, 
		Loading, 
		BreakPoint,
		Running,
		Clearing 
	}

	public enum SystemDialogType 
	{
		OneButton,
		TwoButtons
	}

	public enum AssetType
	{
		/// <summary>
		/// The explicit values pin each member's integer from 0 to 5, independent of declaration
		/// order.
		/// </summary>
		Image = 0,
		Video = 1,
		Model = 2,
		Sound = 3,
		Text  = 4,
		Folder = 5
	}

	/// <summary>
	/// Connection is 0 and later members count up from it, so Attribute_Vector is 5.
	/// </summary>
	public enum SocketType
	{
		Connection = 0,
		Attribute_Number,
		Attribute_Text,
		Attribute_Flag,
		Attribute_Object,
		Attribute_Vector
	}

	public enum ProjectType
	{ 
		AugmentedReality,
		VirtualReality,
		Native,
		/// <summary>
		/// Both is set to 10 rather than following Native's implicit 2.
		/// </summary>
		Both = 10,
    }

	public enum PropertySubItemType
	{
		vector3,
		textField,
		listBox,
		slider,
		button,
		label,
		toggle,
		color
	}

	public enum SocketDirection
	{
		In,
		Out,
		Variable
	}

	public enum VectorType
	{
		Vector,
		XYZ,
		Object,
		Scalar
	}

	/// <summary>
	/// Members count up from Nothing at 0 to Everything at 5 in declared order.
	/// </summary>
	public enum LogLevel
	{
		Nothing,
		Error,
		Warning,
		Engine,
		Scene,
		Everything
	}

	public enum NodeType
	{
		Event,
		Action,
		Variable,
		Comment,
		Getter
	}

	public enum PostProcessEffects
	{
		Bloom,
		SunShafts,
		AmbientOcclution,
		AntiAliasing
	}

	public enum VideoStatus
	{
		Playing,
		Paused,
		Stopped
	}

	#endregion
}
