// Stand-in of the Unity engine: UnityEngine.LayerMask. The layer table holds Unity's built-in layers
// and, from 8 on, the project's own layers that the scripts name.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly Dictionary<string, int> sLayers = new Dictionary<string, int>
        {
            { "Default", 0 },
            { "TransparentFX", 1 },
            { "Ignore Raycast", 2 },
            { "Water", 4 },
            { "UI", 5 },
            { "Clouds", 8 },
            { "CollideWithSheep", 9 },
            { "CollisionObject3D", 10 },
            { "ColorZone", 11 },
            { "Items", 12 },
            { "RaycastOnly", 13 },
            { "Terrain", 14 },
        };

        private int mMask;

        public int value { get { return mMask; } set { mMask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.mMask; }

        public static implicit operator LayerMask(int intVal) { return new LayerMask { mMask = intVal }; }

        /// <summary>The layer's number, or -1 for a name not in the table.</summary>
        public static int NameToLayer(string layerName)
        {
            int layer;
            return layerName != null && sLayers.TryGetValue(layerName, out layer) ? layer : -1;
        }

        /// <summary>The mask with the bits of the named layers; names not in the table are left out.</summary>
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer != -1) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
