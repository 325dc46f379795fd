// Stand-in of the Unity engine: UnityEngine.RectTransform (the transform of a UI element, with the
// size of its rectangle; no layout is done).
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
    }
}
