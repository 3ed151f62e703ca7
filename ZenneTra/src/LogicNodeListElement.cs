using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the title text of a single search list element
/// </summary>
public class LogicNodeListElement : MonoBehaviour
{
    /// <summary>
    /// Public so Unity serializes it and it can be linked in the editor.
    /// </summary>
    public Text Title;
}
