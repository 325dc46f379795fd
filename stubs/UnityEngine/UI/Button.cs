// Stand-in of the Unity engine: UnityEngine.UI.Button. It keeps whether it may be pressed; nothing
// presses it.
namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }
}
