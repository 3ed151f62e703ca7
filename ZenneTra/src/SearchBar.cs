using UnityEngine;
using UnityEngine.UI;
using ZenneTra.Library;

/// <summary>
/// The search field at the top of the editor: it searches what the active module shows (the asset library's current folder or the logic editor's node list).
/// </summary>
public class SearchBar : MonoBehaviour
{
	public enum SearchMode { library, logic, sceneEditor }

	public InputField myText;
	public SearchMode searchMode;

	// Called by the input field's "Change Value" trigger
	public void Search()
	{
		// The scene editor mode has no case here.
		switch (searchMode)
		{
			case SearchMode.library:
				Explorer explorer = LibraryManager.instance.fileExplorer;
				// With no folder open there is nothing to filter, so the text is ignored until a
				// folder is opened.
				if (explorer.currentFolder != null)
				{
					explorer.BuildLibraryFolder(explorer.currentFolder, myText.text);
				}
				break;
			case SearchMode.logic:
				// The node search reads its own field, so the text is copied over before it runs.
				SetLogicText();
				LogicModule.inst.nodeSearch.Search();
				break;
		}
	}

	// The logic editor's node search runs on the text of this bar
	public void SetLogicText()
	{
		LogicModule.inst.nodeSearch.SearchField.text = myText.text;
	}
}
