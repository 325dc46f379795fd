// Stand-in of the Unity engine: the trigger messages of the physics step. OnTriggerEnter and
// OnTriggerExit(Collider other) are sent as Unity sends them: when two colliders of active objects
// start or stop touching, at least one of them a trigger and at least one with a Rigidbody, to the
// scripts of each collider's object (and of its Rigidbody's object, when that is another one),
// disabled scripts included. A pair that ends because a collider is disabled or destroyed sends
// nothing, as in Unity. Touching is exact when a sphere takes part; other pairs compare their world
// bounds.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    internal static class TriggerContacts
    {
        private sealed class Body
        {
            public Collider Collider;
            public Rigidbody Rigidbody;
            public Bounds Bounds;
        }

        private static readonly Dictionary<long, Collider[]> sTouching = new Dictionary<long, Collider[]>();

        /// <summary>Runs once per physics step: finds the pairs that start or stop touching and sends the messages.</summary>
        internal static void Step()
        {
            List<Body> bodies = new List<Body>();
            foreach (GameObject go in StandIn.LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Collider c in go.GetComponents<Collider>())
                    if (c.enabled) bodies.Add(new Body { Collider = c, Rigidbody = c.attachedRigidbody, Bounds = c.WorldBounds() });
            }

            Dictionary<long, Collider[]> now = new Dictionary<long, Collider[]>();
            for (int i = 0; i < bodies.Count; i++)
            {
                for (int j = i + 1; j < bodies.Count; j++)
                {
                    Body a = bodies[i], b = bodies[j];
                    if (!a.Collider.isTrigger && !b.Collider.isTrigger) continue;
                    if (a.Rigidbody == null && b.Rigidbody == null) continue;
                    if (a.Rigidbody != null && a.Rigidbody == b.Rigidbody) continue;
                    if (!Touch(a, b)) continue;
                    now[Key(a.Collider, b.Collider)] = new[] { a.Collider, b.Collider };
                }
            }

            List<Collider[]> entered = now.Where(p => !sTouching.ContainsKey(p.Key)).Select(p => p.Value).ToList();
            List<Collider[]> exited = sTouching.Where(p => !now.ContainsKey(p.Key) && p.Value.All(c => c.IsLive)).Select(p => p.Value).ToList();
            sTouching.Clear();
            foreach (KeyValuePair<long, Collider[]> p in now) sTouching[p.Key] = p.Value;

            foreach (Collider[] pair in entered) Send("OnTriggerEnter", pair);
            foreach (Collider[] pair in exited) Send("OnTriggerExit", pair);
        }

        private static bool Touch(Body a, Body b)
        {
            if (!Overlap(a.Bounds, b.Bounds)) return false;
            SphereCollider sa = a.Collider as SphereCollider, sb = b.Collider as SphereCollider;
            if (sa != null) return Near(b.Collider, sa);
            if (sb != null) return Near(a.Collider, sb);
            return true;
        }

        private static bool Near(Collider other, SphereCollider sphere)
        {
            Vector3 c = sphere.WorldCenter;
            float r = sphere.WorldRadius;
            return (other.ClosestPoint(c) - c).sqrMagnitude <= r * r;
        }

        private static bool Overlap(Bounds a, Bounds b)
        {
            Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
            return amin.x <= bmax.x && amax.x >= bmin.x && amin.y <= bmax.y && amax.y >= bmin.y && amin.z <= bmax.z && amax.z >= bmin.z;
        }

        private static long Key(Collider a, Collider b)
        {
            long x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? (x << 32) | (uint)y : (y << 32) | (uint)x;
        }

        private static void Send(string message, Collider[] pair)
        {
            for (int k = 0; k < 2; k++)
            {
                Collider self = pair[k], other = pair[1 - k];
                if (!self.IsLive) continue;
                self.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
                Rigidbody body = self.attachedRigidbody;
                if (body != null && body.gameObject != self.gameObject) body.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
            }
        }

        /// <summary>Forgets every contact (a fresh player).</summary>
        internal static void Reset() { sTouching.Clear(); }
    }
}
