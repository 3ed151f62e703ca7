/*
 * Model file panel that edits the list of named animation ranges stored as JSON in the asset's
 * data. SetFile or LoadAnimations rebuild one AnimationLine row per animation, the plus and minus
 * buttons add and remove rows, and the panel height is recomputed after each change.
 * SerializeFileSettings writes the rows back into the same JSON shape, which FileSettings sends
 * when the reprocess button is pressed.
 */
using Creator.Localisation;
using Newtonsoft.Json;

using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using ZenneTra.Serialization;

namespace ZenneTra.Library
{
	public class ModelSettings : SettingsBase
	{
		public AnimationLine animationLinePrefab;
		public VerticalLayoutGroup grid;
		public Button ReprocessButton;

		private List<AnimationLine> _lines;

		/// <summary>
		/// The list exists from Awake onward, before any SetFile or row click.
		/// </summary>
		private void Awake()
		{
			_lines = new List<AnimationLine>();
			ReprocessButton.onClick.AddListener(() => OMap.Get<FileSettings>().SaveFileSettings());
		}

		public override void SetFile(DataAsset file)
		{
			base.SetFile(file);
			// Old rows are destroyed only at frame end, so the fresh list keeps them out of name
			// checks right away.
			_lines = new List<AnimationLine>();

			for (int i = 0; i < grid.transform.childCount; i++)
			{
				Destroy(grid.transform.GetChild(i).gameObject);
			}

			// Data that yields null gives no rows.
			AssetModelData data = JsonConvert.DeserializeObject<AssetModelData>(file.data);
			if (data != null)
			{
				for (int i = 0; i < data.animations.Count; i++)
				{
					string name = data.animations[i].name;
					string startKF = data.animations[i].startFrame;
					string endKF = data.animations[i].endFrame;
					bool toLoop = data.animations[i].loop;

					AddAnimationLine(name, startKF, endKF, toLoop);
				}
			}

			_RecaulcualteSize();
		}

		private void _RecaulcualteSize()
		{
			RectTransform retVal = GetComponent<RectTransform>();
			// 70 plus 40 per row plus 45; three rows give 235.
			retVal.sizeDelta = new Vector2(retVal.sizeDelta.x, 70 + 40 * _lines.Count + 45);
		}

		public void LoadAnimations(AssetModelData data)
		{
			for (int i = 0; i < grid.transform.childCount; i++)
			{
				Destroy(grid.transform.GetChild(i).gameObject);
			}

			_lines.Clear();
			for (int i = 0; i < data.animations.Count; i++)
			{
				AddAnimationLine(data.animations[i].name, data.animations[i].startFrame, data.animations[i].endFrame, data.animations[i].loop);
			}

			_RecaulcualteSize();
		}

		public void AddAnimationLine(string name, string startKeyframe, string endKeyFrame, bool loop)
		{
			AnimationLine goObject = Instantiate(animationLinePrefab);
			// Parented without keeping world position, then scale reset to one; the height is not
			// recomputed here, so callers do it.
			goObject.transform.SetParent(grid.transform);
			Utilities.FixUIChildFromPrefabBug(goObject);
			goObject.GetComponent<RectTransform>().localScale = Vector3.one;
			// Initialize runs before the row joins _lines, so its name is checked only against
			// earlier rows.
			goObject.Initialize(this, name, startKeyframe, endKeyFrame, loop);

			_lines.Add(goObject);
		}

		public void OnPlusButtonClick()
		{
			AddAnimationLine("name", "0", "0", true);
			_RecaulcualteSize();
		}

		/// <summary>
		/// Exact, case-sensitive comparison against every other row's displayed name.
		/// </summary>
		public bool AnimationNameTaken(string name, AnimationLine line)
		{
			for (int i = 0; i < _lines.Count; i++)
			{
				if (name == _lines[i].GetName() && line != _lines[i])
				{
					return true;
				}
			}
			return false;
		}

		public void RemoveLine(AnimationLine line)
		{
			_lines.Remove(line);
			// DestroyImmediate drops the row from the layout before the resize.
			DestroyImmediate(line.gameObject);

			_RecaulcualteSize();
		}

		public override string SerializeFileSettings()
		{
			List<ModelAnimationData> retval = new List<ModelAnimationData>();
			for (int i = 0; i < _lines.Count; i++)
			{
				// Frames stay as the raw field strings.
				ModelAnimationData addObject = new ModelAnimationData(_lines[i].nameTextField.text, _lines[i].startingFrameTextField.text, _lines[i].endingFrameTextField.text, _lines[i].loopToggle.isOn);
				retval.Add(addObject);
			}

			AssetModelData objectToReturn = new AssetModelData(retval);
			return JsonConvert.SerializeObject(objectToReturn);
		}

		public void OnClickReprocess()
		{
			OMap.Get<LibraryManager>().RemoveAsset(_file.id);
		}
	}
}
