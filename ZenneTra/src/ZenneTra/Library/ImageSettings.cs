/*
 * Image file panel; it keeps the base file setup unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ZenneTra.Library
{
	public class ImageSettings : SettingsBase
	{
		public override void SetFile(DataAsset file)
		{
			base.SetFile(file);
		}
	}
}
