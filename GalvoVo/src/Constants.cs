/*
 * Holds shared string keys for world spaces, event phases, Vive buttons, vector and variable
 * types, move types, and widget type and category names. Every value is the literal text that
 * users of the constant write or compare against. Changing a value therefore changes what matching
 * data must contain.
 */
namespace GalvoVo
{
	public static class Constants
	{
		
		public const string WORLDSPACE_GLOBAL = "Global";
		public const string WORLDSPACE_LOCAL = "Local";
		
		/// <summary>
		/// The phase names are plain text values, so any stored or compared phase must use exactly
		/// this spelling and casing.
		/// </summary>
		public const string EVENT_PHASE_STARTED = "Started";
		public const string EVENT_PHASE_ONGOING = "OnGoing";
		public const string EVENT_PHASE_ENDED = "Ended";

		/// <summary>
		/// The OnViveControllerButton conditions compare ButtonName case-insensitively, so
		/// "TouchPad" and "touchpad" are treated as equal there.
		/// </summary>
		public const string VIVE_BUTTON_TRIGGER = "Trigger";
		public const string VIVE_BUTTON_GRIP = "Grip";
		public const string VIVE_BUTTON_TOUCHPAD = "TouchPad";
		public const string VIVE_BUTTON_SYSTEM = "System";
		public const string VIVE_BUTTON_MENU = "ApplicationMenu";

		/// <summary>
		/// These values match the VectorType enum member names, including VECTOR_TYPE_NUMBER, which
		/// holds "Scalar" rather than "Number".
		/// </summary>
		public const string VECTOR_TYPE_VECTOR = "Vector";
		public const string VECTOR_TYPE_XYZ = "XYZ";
		public const string VECTOR_TYPE_OBJECT = "Object";
		public const string VECTOR_TYPE_NUMBER = "Scalar";

		/// <summary>
		/// Flag, Number, Text and Vector are the same strings the conversion actions use as socket
		/// names.
		/// </summary>
		public const string VAR_TYPE_FLAG = "Flag";
		public const string VAR_TYPE_NUMBER = "Number";
		public const string VAR_TYPE_OBJECT = "Object";
		public const string VAR_TYPE_VECTOR = "Vector";
		public const string VAR_TYPE_COLOR = "Color";
		public const string VAR_TYPE_OPTION = "Option";
		public const string VAR_TYPE_TEXT = "Text";

		public const string MOVE_TYPE_IMMIDIATE = "Immidiate";
		public const string MOVE_TYPE_SMOOTH = "Smooth";

		public const string IOS_APPSTORE_ID = "YOUR_APPSTORE_ID";

		//API data
		public const string API_ADDRESS_ANALYTICS = "http://203.0.113.10/AnalyticsAPI/";

		#region WIDGET_TYPE_NAME
		
		/// <summary>
		/// Most values start with "Widget". WORLDCENTER has no prefix, and POINTCLOUD is
		/// namespace-qualified, so lookups must use these exact strings.
		/// </summary>
		public const string WIDGET_TYPE_3DOBJECT = "Widget3DModel";
		public const string WIDGET_TYPE_2DPICTURE = "Widget2DImage";
		public const string WIDGET_TYPE_DIRLIGHT = "WidgetDirectionalLight";
		public const string WIDGET_TYPE_2DVIDEO = "Widget2DVideo";
		public const string WIDGET_TYPE_2DSOUND = "Widget2DSound";
		public const string WIDGET_TYPE_2DTEXT = "Widget2DText";
		public const string WIDGET_TYPE_3DTEXT = "Widget3DText";
		public const string WIDGET_TYPE_3DSOUND = "Widget3DSound";
		public const string WIDGET_TYPE_3DPICTURE = "Widget3DImage";
		public const string WIDGET_TYPE_3DVIDEO = "Widget3DVideo";
		public const string WIDGET_TYPE_CAMERA = "Widget3DCamera";
		public const string WIDGET_TYPE_WORLDCENTER = "WorldCenter";
		public const string WIDGET_TYPE_POINTCLOUD = "ZenneTra.Creator.Widget3DPointCloud";

		#endregion

		#region WIDGET_CATEGORY_NAME

		/// <summary>
		/// Category names are all lowercase, unlike the type names above.
		/// </summary>
		public const string WIDGET_CATEGORY_MAIN = "object";
		public const string WIDGET_CATEGORY_POSITION = "position";
		public const string WIDGET_CATEGORY_ROTATION = "rotation";
		public const string WIDGET_CATEGORY_SCALE = "scale";
		public const string WIDGET_CATEGORY_IMAGE = "image";
		public const string WIDGET_CATEGORY_LIGHT = "light";
		public const string WIDGET_CATEGORY_AUDIO = "audio";
		public const string WIDGET_CATEGORY_TEXT = "text";
		public const string WIDGET_CATEGORY_VIDEO = "video";
		public const string WIDGET_CATEGORY_MODEL = "model";
		public const string WIDGET_CATEGORY_PHYSICS = "physics";
		public const string WIDGET_CATEGORY_PREVIEW = "preview";
		public const string WIDGET_CATEGORY_POSTPROCESS = "postprocess";
		public const string WIDGET_CATEGORY_SKYBOX = "skybox";
		public const string WIDGET_CATEGORY_INPUTS = "inputs";
		#endregion
	}
}
