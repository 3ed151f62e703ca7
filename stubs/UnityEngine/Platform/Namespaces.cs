// Stand-in for the UnityEngine.Networking and UnityEngine.SceneManagement namespaces: the code imports them but uses none of their types.
namespace UnityEngine.Networking { static class NamespaceMarker { } }
namespace UnityEngine.SceneManagement { static class NamespaceMarker { } }
