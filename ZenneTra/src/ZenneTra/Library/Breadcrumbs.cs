using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ZenneTra.Library
{
	/// <summary>
	/// The path of the open folder as a row of buttons; a button opens its folder
	/// </summary>
	public class Breadcrumbs : MonoBehaviour
	{
		public Button crumbPrefab;

		private List<Button> _crumbs = new List<Button>();

		public void ClearAll()
		{
			foreach (Button crumb in _crumbs)
			{
				Destroy(crumb.gameObject);
			}
			_crumbs.Clear();
		}

		/// <summary>
		/// With addAtStart the crumb goes first both on screen and in _crumbs, so adding from the
		/// current folder up to the root gives a row in root-first order.
		/// </summary>
		public void AddCrumb(string label, Action<object> onClick, object payload, bool addAtStart)
		{
			Button crumb = Instantiate(crumbPrefab);
			crumb.transform.SetParent(transform, false);
			crumb.GetComponentInChildren<Text>().text = label;
			crumb.onClick.AddListener(() => onClick(payload));

			if (addAtStart)
			{
				crumb.transform.SetAsFirstSibling();
				_crumbs.Insert(0, crumb);
			}
			else
			{
				_crumbs.Add(crumb);
			}
		}
	}
}
