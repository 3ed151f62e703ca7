/*
 * Keeps a table of node definitions keyed by node name, and mirrors every addition, removal and
 * clear into the search window so the two stay in step. The base library is read as JSON by a
 * coroutine from a path built from FileUtility settings. A second file can then be merged in
 * without overriding names already present, and the project's custom nodes are layered on top.
 * SaveLibrary writes the whole current table back under the stored version, and a static helper
 * renders one definition as an HTML fragment.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using ZenneTra.Logic;


public class NodeLibrary : MonoBehaviour
{
	public bool useDevUrl = false;
	public string prodLibraryUrl = "https://library.example/node_library/NodeLibrary.nib";
    public string devLibraryUrl = "http://ftphost.example/NodeLibrary/Dev/NodeLibrary.nib";

    public string version = "0.001";

	private bool _updated;
	private Dictionary<string, NodeInfo> nodeTypes = new Dictionary<string, NodeInfo>(); //Dictionary of node string names and their NodeInfo object.
	public NodeLibraryData loadedLibrary;

	//Static icons for the nodes.
	public List<Material> nodeIcons = new List<Material>();

	// Public References
	public LogicNodeSearchWindow nodeSearch;

	// Custom nodes
	List<NodeInfo> customNodes = new List<NodeInfo>();

    //Reload the project's custom nodes into the existing database.
    public void LoadCustomNodes()
    {
        // Custom nodes from the previous load are removed first so names dropped from the project
        // don't linger; if a custom node had replaced a library node of the same name, that name
        // is now gone entirely.
        foreach (var node in customNodes)
            RemoveNodeType(node);

        customNodes.Clear();
		// Going through AddNodeType means a custom node whose name matches a library node replaces
		// that entry.
		foreach (var node in OMap.Get<ProjectManager>().fullProjectData.customNodeInfo)
		{
			customNodes.Add(node);
			AddNodeType (node);
		}
    }

	#region Nodes
	// Find the icon for the nodeName.
	public Material GetNodeIcon(string nodeName)
	{
		// Exact, case-sensitive match on the material name; returns null when no icon matches.
		foreach (Material m in nodeIcons)
		{
			if (m.name == nodeName)
				return m;
		}
		return null;
	}
	
	/// <summary>
	/// Coroutine: it must be yielded or started. It clears the table and search first, so a failed
	/// read leaves the library empty.
	/// </summary>
	public IEnumerator LoadNodeLibrary()
    {
		ClearLibrary();
        string filePath = FileUtility.nodeFilePath + FileUtility.nodeLibraryFile + FileUtility.nodeLibraryFileExtention;
		if (!filePath.Contains("://"))
        {
            filePath = "file://" + filePath;
        }
        WWW www = new WWW(filePath);
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("ERROR - Failed loading flie, www.error:\n" + www.error);
            yield break;
        }

        string jsonText = www.text;

		loadedLibrary = JsonConvert.DeserializeObject<NodeLibraryData> (jsonText);
		// Taking the file's version means SaveLibrary writes the same version back.
		version = loadedLibrary.version;
        Debug.Log("Loaded Node Library: " + loadedLibrary.libraryName + ", version: " + loadedLibrary.version + ", node count: " + loadedLibrary.nodes.Count);

		for (int i = 0; i < loadedLibrary.nodes.Count; i++)
		{
			// Nodes are added in file order, so a repeated nodeName later in the list replaces an
			// earlier one.
			AddNodeType(loadedLibrary.nodes[i]);
		}
    }

	public IEnumerator LoadJoinNodeLibrary()
	{
		// Waits for the base load so the duplicate check below sees its nodes; if that load fails,
		// this method still goes on to read the second file.
		yield return LoadNodeLibrary ();

		// The second file's name is the library file name with 2 inserted before the extension.
		string filePath = FileUtility.nodeFilePath + FileUtility.nodeLibraryFile + "2" + FileUtility.nodeLibraryFileExtention;
		if (!filePath.Contains("://"))
		{
			filePath = "file://" + filePath;
		}
		WWW www = new WWW(filePath);
		yield return www;
		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.Log("ERROR - Failed loading flie, www.error:\n" + www.error);
			yield break;
		}

		string jsonText = www.text;

		// loadedLibrary now holds only the second file's data, while version keeps the first
		// file's value.
		loadedLibrary = JsonConvert.DeserializeObject<NodeLibraryData> (jsonText);

		Debug.Log("Loaded Node Library2: " + loadedLibrary.libraryName + ", version: " + loadedLibrary.version + ", node count: " + loadedLibrary.nodes.Count + " (will only add nodes that don't already exist)");

		for (int i = 0; i < loadedLibrary.nodes.Count; i++)
		{
			// Existing names are skipped, so the base library wins over the second file.
			if(!nodeTypes.ContainsKey(loadedLibrary.nodes[i].nodeName))AddNodeType(loadedLibrary.nodes[i]);
		}
	}

	public void ClearLibrary()
	{
		nodeTypes.Clear ();
		nodeSearch.Clear ();
	}

	public void AddNodeType(NodeInfo node)
	{
		// Removing the old search item first keeps a replaced name from showing twice in the
		// search window.
		if (nodeTypes.ContainsKey (node.nodeName)) {
			nodeTypes.Remove (node.nodeName);
			nodeSearch.RemoveItemByName (node.nodeName);
		}

		nodeTypes.Add(node.nodeName, node);
		nodeSearch.AddSearchItem (node.nodeName, node.tags, node, node.displayName);
	}

    public void RemoveNodeType(NodeInfo node)
    {
    	RemoveNodeType(node.nodeName);
    }

    public void RemoveNodeType(string nodeName)
    {
        if (nodeTypes.ContainsKey(nodeName))
        {
            nodeTypes.Remove(nodeName);
            nodeSearch.RemoveItemByName(nodeName);
        }
    }

    public bool ContainsNodeInfo(string nodeType)
	{
		return nodeTypes.ContainsKey (nodeType);
	}

	public NodeInfo GetNodeInfo(string nodeType)
	{
		if (nodeTypes.ContainsKey(nodeType))
			return nodeTypes[nodeType];
		return null;
	}

	public int GetNodeCount()
	{
		return nodeTypes.Count;
	}
	
	/// <summary>
	/// This is a live view, so adding or removing node types while enumerating it throws.
	/// </summary>
	public Dictionary<string, NodeInfo>.ValueCollection GetNodeInfoCollection()
	{
		return nodeTypes.Values;
	}

	public void SaveLibrary()
	{
		NodeLibraryData data = new NodeLibraryData ();

		data.libraryName = FileUtility.nodeLibraryFile;
		data.version = this.version;
		
		// Every entry in the table is saved, including custom nodes and nodes merged from the
		// second file.
		foreach(var node in nodeTypes.Values)
		{
			data.nodes.Add(node);
		}
		
		FileUtility.SaveFile (FileUtility.nodeFilePath + FileUtility.nodeLibraryFile + FileUtility.nodeLibraryFileExtention, data);
	}
	#endregion
	#region fix Nodes
	public void FixSpecialNodes()
	{
		// Edits the shared NodeInfo objects in place, so anything holding the same instance sees
		// the change.
		if(nodeTypes.ContainsKey(Node.Out))
		{
			var info = nodeTypes[Node.Out];
			info.connectionIn = true;
			info.connectionOut = false;
		}
		
		if(nodeTypes.ContainsKey(Node.Selector))
		{
			var info = nodeTypes[Node.Selector];
			info.connectionIn = true;
			info.connectionOut = false;
		}

		// Unlike the two checks above, this line requires a Node.Custom entry to be present, or
		// the indexer throws.
		nodeTypes[Node.Custom].custom = true;
	}
	#endregion
	#region doc gen
	public void GenerateDoc()
	{
	}

	private static string GenerateDoc(NodeInfo node)
	{
		StringBuilder builder = new StringBuilder ();
		builder.Append("<p><u><b><font size='5'><a name='");
		builder.Append(node.nodeName);
		builder.Append("'></a>");
		builder.Append(node.nodeName);
		builder.Append("</font><font size='4'></u></b><br>");
		builder.Append("<a href='#");
		builder.Append(node.category);
		builder.Append("'>");
		builder.Append(node.category);
		builder.Append("</a>");
		builder.Append("<br><b>Tags: <br></b>");
		// Null tags are skipped; selectors and attributes are read without a null check.
		if (node.tags != null) 
		{
			builder.Append (string.Join (", ", node.tags));

			// The break is added only when at least one tag was written.
			if (node.tags.Length > 0) builder.Append("<br>");
		}
		builder.Append("<b>Description: </b><br>");
		builder.Append(node.nodeToolTip);

		//Selector description
		if (node.connectionOutSelectors.Count > 0)
		{
			builder.Append ("<br><b>Selectors:</b><br>");
			foreach (SelectorInfo s in node.connectionOutSelectors)
			{
				builder.Append("[+] <b>");
				builder.Append(s.name);
				builder.Append("</b>, ");
				builder.Append("<br>");
				builder.Append(s.toolTip);
				builder.Append("<br>");
			}
		} else {
			// Without selectors this break still ends the description line, so the attributes
			// heading starts on a new line.
			builder.Append("<br>");
		}

		//Attribute description
		if (node.attributes.Count > 0)
		{
			builder.Append ("<b>Attributes:</b><br>");
			foreach (AttributeInfo a in node.attributes) 
			{
				builder.Append("(*) <b>");
				builder.Append(a.name);
				builder.Append("</b>, ");
				builder.Append(a.type);
				builder.Append(", ");
				builder.Append(a.direction);
				builder.Append("<br>");
				builder.Append(a.toolTip);
				builder.Append("<br>");
			}
		}
		builder.Append("</font></p>");
		
		string str = builder.ToString();
		return str;
	}
	#endregion
}
