// Stand-in of the Unity engine: UnityEngine.MeshFilter (holds the mesh a MeshRenderer draws).
namespace UnityEngine
{
    public sealed class MeshFilter : Component
    {
        private Mesh mSharedMesh;
        private bool mOwnsMesh;

        public Mesh sharedMesh
        {
            get { return mSharedMesh; }
            set { mSharedMesh = value; mOwnsMesh = false; }
        }

        /// <summary>
        /// This filter's own mesh: on first read a shared mesh is copied, and a new empty mesh is made
        /// when there is none, as Unity does. A mesh set here becomes this filter's own.
        /// </summary>
        public Mesh mesh
        {
            get
            {
                if (mSharedMesh == null)
                {
                    mSharedMesh = new Mesh();
                    mOwnsMesh = true;
                }
                else if (!mOwnsMesh)
                {
                    mSharedMesh = Object.Instantiate(mSharedMesh);
                    mSharedMesh.name = mSharedMesh.name.Replace("(Clone)", " Instance");
                    mOwnsMesh = true;
                }
                return mSharedMesh;
            }
            set { mSharedMesh = value; mOwnsMesh = true; }
        }
    }
}
