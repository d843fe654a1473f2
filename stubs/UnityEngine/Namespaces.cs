// Stand-in for Unity's namespaces that src/ imports without using a type from them.
namespace UnityEngine.SceneManagement { internal static class Empty { } }
namespace UnityEngine.Scripting { internal static class Empty { } }
namespace UnityEngine.Networking { internal static class Empty { } }
