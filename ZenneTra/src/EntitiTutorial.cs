/*
 * Plain data holders for tutorial records: each tutorial carries text, timestamps, a category
 * title and an anchor, and a category groups tutorials under a name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EntitiTutorial {
	public int Id { get; set; }
	public string ObjectStoreLink { get; set; }
	public string Name { get; set; }
	public string KeyWords { get; set; }
	public string Description { get; set; }
	public DateTime InsertDate { get; set; }
	public DateTime UpdateDate { get; set; }
	public string CategoryTitle { get; set; }
	public string Anchor { get; set; }
}

public class EntitiTutorialCategory {
	public string name;

	public List<EntitiTutorial> tutorials = new List<EntitiTutorial>();
}
