// Stand-in for Unity's UnityEngine.SocialPlatforms namespace: src/ only names it in a using directive,
// and a namespace must hold a type to be seen from another assembly.
namespace UnityEngine.SocialPlatforms
{
    internal static class NamespaceHolder
    {
    }
}
