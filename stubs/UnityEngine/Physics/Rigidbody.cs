// Stand-in of the Unity engine: UnityEngine.Rigidbody. It keeps its settings; no body is simulated.
namespace UnityEngine
{
    public sealed class Rigidbody : Component
    {
        public bool isKinematic { get; set; }

        public bool useGravity { get; set; } = true;
    }
}
