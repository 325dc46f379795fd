// Stand-in of the Unity engine: UnityEngine.UI.CanvasScaler and GraphicRaycaster (canvas helpers the
// scripts add; nothing is scaled or hit here).
namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : MonoBehaviour { }

    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : MonoBehaviour { }
}
