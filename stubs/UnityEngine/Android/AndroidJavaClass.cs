// Stand-in of the Unity engine: UnityEngine.AndroidJavaClass, a reference to a class of the Java side
// for its static methods and fields (see AndroidJavaObject for how the class is found).
namespace UnityEngine
{
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(FindClass(className))
        {
        }
    }
}
