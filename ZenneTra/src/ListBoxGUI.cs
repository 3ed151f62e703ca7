using UnityEngine;

/// <summary>
/// The open list of a property's list box; it sits in the box's "List box parent", which is shown while the list is open
/// </summary>
public class ListBoxGUI : MonoBehaviour
{
	public void OpenList()
	{
		// The parent is the list box parent, so showing or hiding it opens or closes the list.
		transform.parent.gameObject.SetActive(true);
		GetComponentInParent<PropertiesCategoryItem>().CloseAllComboBoxes(this);
	}

	public void CloseList()
	{
		transform.parent.gameObject.SetActive(false);
	}
}
