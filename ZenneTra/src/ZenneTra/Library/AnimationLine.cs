/*
 * One animation row in a model's settings, holding a name, start frame, end frame and loop flag,
 * owned by the ModelSettings that lists every row. The row keeps its name unique among its
 * manager's rows, both when it is created and again when the name field loses focus.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ZenneTra.Library
{
	public class AnimationLine : MonoBehaviour
	{
		public InputField nameTextField;
		public InputField startingFrameTextField;
		public InputField endingFrameTextField;
		public Toggle loopToggle;

		public ModelSettings manager;

		public string GetName()
		{
			return nameTextField.textComponent.text;
		}

		public void Initialize(ModelSettings manager, string name, string startKeyframe, string endKeyFrame, bool loop)
		{
			this.manager = manager;

			AssignName(name);
			startingFrameTextField.text = startKeyframe;
			startingFrameTextField.text = startKeyframe;

			endingFrameTextField.text = endKeyFrame;
			endingFrameTextField.text = endKeyFrame;

			loopToggle.isOn = loop;
		}

		public void OnMinusButtonClick()
		{
			manager.RemoveLine(this);
		}

		/// <summary>
		/// Appends _1, _2 and so on until no other row shows the name; with "walk" and "walk_1"
		/// taken, "walk" becomes "walk_2".
		/// </summary>
		public void AssignName(string newName)
		{
			int i = 0;

			string retVal = newName;
			while (manager.AnimationNameTaken(retVal, this))
			{
				i++;
				retVal = newName + "_" + i;
			}

			nameTextField.text = retVal;
			nameTextField.textComponent.text = retVal;
		}

		public void OnNameTextFieldDeselect()
		{
			AssignName(GetName());
		}
	}
}
