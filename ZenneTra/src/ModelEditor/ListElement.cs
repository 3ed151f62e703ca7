/*
 * Represents one row of the material list. It shows a renderer material's name with the assigned
 * preset's name in brackets, and it tells its owning editor when it is clicked. It can also open a
 * popup of the owner's presets, where picking one replaces the data stored under the row's key and
 * reloads the property panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ModelEditor
{
	public class ListElement : MonoBehaviour
	{
		public ModelMaterialEditor Owner;
		public Text Title;
		public Image Background;
		public Color NormalColor;
		public Color SelectedColor;

		/// <summary>
		/// Key into the owner's material dictionary. It must be set before ChangeName, which looks
		/// it up.
		/// </summary>
		public string materialKey;

		private string name;
		private string materialName;

		public void DisplaySelected (bool isSelected)
		{
			Background.color = isSelected ? SelectedColor : NormalColor;
		}
		
		public void SelectElement()
		{
			Owner.SelectMaterialEntry(this);
		}

		public void SelectData()
		{
			var confirmWindow = PopupManager.instance.CreatePopup<ListSelectorWindow>(true);
			confirmWindow.FillData("Select Material", OnMaterialSelected, OnCanceledSelection, GenerateMaterialList(), null);
		}

		public void ChangeName(string Name)
		{
			// The bracketed part is reread from the owner's data on every call, so it reflects
			// whatever is stored under materialKey. For example, name "Body" with data named
			// "Metal" gives "Body[Metal]".
			materialName = Owner.GetMaterialData(materialKey).Name;

			name = Name;
			Title.text = Name + "[" + materialName + "]";
		}

		private List<KeyValuePair<object, string>> GenerateMaterialList()
		{
			var tempList = new List<KeyValuePair<object, string>>();
			foreach (var materialPrototype in Owner.MaterialPresets)
			{
				// Each entry pairs the preset's data object, which comes back on selection, with
				// the name shown in the list.
				tempList.Add(new KeyValuePair<object, string>(materialPrototype.Data, materialPrototype.Data.Name));
			}
			return tempList;
		}
		
		private void OnCanceledSelection(object obj)
		{
		}

		private void OnMaterialSelected(object obj)
		{
			var sourceMaterialData = obj as MaterialData;
			if (sourceMaterialData == null)
			{
				Debug.LogError("This shouldn't happen! The returned item was not a material data object!");
				return;
			}
			
			// The owner stores a copy of the preset, so later edits to this material leave the
			// preset unchanged.
			Owner.ChangeMaterialType(materialKey, sourceMaterialData);

			
			Owner.SelectMaterialEntry(this); // Need to do this to reload the new material property changes.


			materialName = "[" + sourceMaterialData.Name + "]";
			// Rebuilds the title from the stored row name and the newly assigned preset's name.
			ChangeName(name);
		}
	}
}
