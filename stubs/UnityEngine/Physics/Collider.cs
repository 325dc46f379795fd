// Stand-in of the Unity engine: UnityEngine.Collider. Each shape computes its world bounds, ray hits
// and nearest points for real; Physics queries them. No body is simulated.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        public bool isTrigger { get; set; }

        /// <summary>The Rigidbody on this object or the nearest parent that has one.</summary>
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        /// <summary>The world-space box around the shape; empty when the collider is disabled or its object inactive, as in Unity.</summary>
        public Bounds bounds { get { return IsLive ? WorldBounds() : new Bounds(); } }

        /// <summary>Casts the ray against this collider only; a ray starting inside the shape does not hit it.</summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            float distance;
            Vector3 normal;
            if (!IsLive || !IntersectRay(ray, out distance, out normal) || distance > maxDistance) return false;
            hitInfo = new RaycastHit { collider = this, distance = distance, point = ray.GetPoint(distance), normal = normal };
            return true;
        }

        internal bool IsLive { get { return enabled && !mDestroyed && gameObject.activeInHierarchy; } }

        internal virtual Bounds WorldBounds() { return new Bounds(transform.position, Vector3.zero); }

        /// <summary>Where the ray first enters the shape (distance along the unit-length direction) and the surface normal there.</summary>
        internal virtual bool IntersectRay(Ray ray, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            return false;
        }

        /// <summary>The point of the shape nearest to the given point (the point itself when inside a solid shape).</summary>
        internal virtual Vector3 ClosestPoint(Vector3 position) { return transform.position; }

        /// <summary>The box of the object's renderer in its own space, which a new box or sphere collider fits itself to, as in Unity.</summary>
        internal Bounds? RendererLocalBounds()
        {
            Renderer r = GetComponent<Renderer>();
            return r == null ? null : r.LocalBounds();
        }
    }
}
