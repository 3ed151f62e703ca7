/*
 * Names the record ids the code passes to LocalisationDatabase.Get, which looks each one up in the
 * current language's table, then in the English one.
 */
namespace Creator.Localisation
{
	/// <summary>
	/// Record ids of the texts the code asks for by name; their English text is in StreamingAssets/Localisation.json.
	/// </summary>
	public static class Localisation
	{
		public const int SAVE = 5;
		/// <summary>
		/// CommunicationManager passes 63 to Get directly with the fallback "Ok", the same record
		/// as this name.
		/// </summary>
		public const int OK = 63;
		public const int CANCEL = 64;
		public const int ERROR = 150;
		public const int PUBLISH_ERROR = 191;
		public const int PUBLISH_ERROR_MESSAGE = 192;
		public const int YES = 209;
		public const int NO = 210;
		public const int WARNING = 226;
		public const int SAVE_SAVING = 256;
		public const int CONFIRM = 500;
		public const int DATE = 501;
		public const int VERSION = 502;
		public const int PROJECT_LOAD_ERROR = 503;
		public const int ERRROR_OPENING_PROJECT = 504;
		public const int DOWNLOAD_ERROR = 505;
		public const int PROJECT_DOWNLOADING = 506;
		public const int PROJECT_DELETE = 507;
		public const int PROJECT_DELETE_CONFIRM = 508;
		public const int PROJECT_DELETING = 509;
		public const int PROJECT_RESTORE_LOADING = 510;
		public const int INSERT_PASSWORD_ERROR = 511;
		public const int CONFIRM_SCENE_DELETION = 512;
	}
}
