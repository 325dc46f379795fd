// Stand-in of the Unity engine: UnityEngine.Canvas (the root of UI elements; nothing is drawn).
namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour { }
}
