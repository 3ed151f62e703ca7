/*
 * Declares an empty MonoBehaviour in the node library editor namespace.
 */
using UnityEngine;
using ZenneTra.Logic;
using UnityEngine.UI;

namespace ZenneTra.Creator.NodeLibraryEditor
{
    public class NodeLibraryEnumerableEditor : MonoBehaviour
    {

    }
}
