// Stand-in of the Unity engine: UnityEngine.MeshRenderer (draws the mesh of the object's MeshFilter;
// its bounds are that mesh's bounds carried to world space).
namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
        internal override Bounds? LocalBounds()
        {
            MeshFilter filter = GetComponent<MeshFilter>();
            if (filter == null || filter.sharedMesh == null) return null;
            return filter.sharedMesh.bounds;
        }
    }
}
