// Stand-in for the Unity engine's UnityEngine.Networking namespace (not the real engine): the scripts import it and use nothing in it.
namespace UnityEngine.Networking
{
    /// <summary>Makes the namespace exist for the scripts' using directives.</summary>
    internal static class NamespacePlaceholder
    {
    }
}
