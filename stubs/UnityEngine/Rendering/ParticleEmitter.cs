// Stand-in of the Unity engine: UnityEngine.ParticleEmitter, the legacy particle emitter. It keeps its
// settings; no particles are made.
namespace UnityEngine
{
    public class ParticleEmitter : Component
    {
        public bool emit { get; set; } = true;

        public float minEmission { get; set; }

        public float maxEmission { get; set; }
    }
}
