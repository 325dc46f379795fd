// Stand-in of the Unity engine: the namespace UnityEngine.Assertions. The scripts import it and call
// nothing in it.
namespace UnityEngine.Assertions
{
    public static class Assert { }
}
