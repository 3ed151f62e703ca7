/*
 * Folder settings panel that shows the full folder name, restoring any text after a dot.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ZenneTra.Library
{
	public class FolderSetting : SettingsBase
	{
		public override void SetFolder(LibraryFolder file)
		{
			base.SetFolder(file);
			nameInputField.text = file.name;
		}
	}
}
