// Stand-in for the Unity engine: UnityEngine.Mesh, UnityEngine.MeshFilter and UnityEngine.CombineInstance.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Mesh data, kept as given. As in Unity the array getters return copies, and setting the
    /// vertices recalculates the bounds.
    /// </summary>
    public class Mesh : Object
    {
        internal object mOwner;
        Vector3[] mVertices = new Vector3[0];
        Vector3[] mNormals = new Vector3[0];
        Vector2[] mUv = new Vector2[0];
        Vector2[] mUv1 = new Vector2[0];
        Vector2[] mUv2 = new Vector2[0];
        Color[] mColors = new Color[0];
        int[] mTriangles = new int[0];

        public Bounds bounds { get; set; }

        public Vector3[] vertices { get { return (Vector3[])mVertices.Clone(); } set { mVertices = (Vector3[])value.Clone(); RecalculateBounds(); } }
        public Vector3[] normals { get { return (Vector3[])mNormals.Clone(); } set { mNormals = (Vector3[])value.Clone(); } }
        public Vector2[] uv { get { return (Vector2[])mUv.Clone(); } set { mUv = (Vector2[])value.Clone(); } }
        public Vector2[] uv1 { get { return (Vector2[])mUv1.Clone(); } set { mUv1 = (Vector2[])value.Clone(); } }
        public Vector2[] uv2 { get { return (Vector2[])mUv2.Clone(); } set { mUv2 = (Vector2[])value.Clone(); } }
        public Color[] colors { get { return (Color[])mColors.Clone(); } set { mColors = (Color[])value.Clone(); } }
        /// <summary>
        /// Setting triangles leaves the bounds as they were in this stub, unlike Unity, which
        /// recalculates the bounds when a triangle array is assigned.
        /// </summary>
        public int[] triangles { get { return (int[])mTriangles.Clone(); } set { mTriangles = (int[])value.Clone(); } }

        public Mesh() { }

        /// <summary>A copy with its own arrays (MeshFilter.mesh's instance).</summary>
        internal Mesh(Mesh source)
        {
            name = source.name;
            mVertices = source.mVertices; mNormals = source.mNormals; mUv = source.mUv; mUv1 = source.mUv1;
            mUv2 = source.mUv2; mColors = source.mColors; mTriangles = source.mTriangles;
            bounds = source.bounds;
        }

        public void Clear()
        {
            mVertices = new Vector3[0]; mNormals = new Vector3[0]; mUv = new Vector2[0]; mUv1 = new Vector2[0];
            mUv2 = new Vector2[0]; mColors = new Color[0]; mTriangles = new int[0];
            bounds = new Bounds();
        }

        public void RecalculateBounds()
        {
            if (mVertices.Length == 0) { bounds = new Bounds(); return; }
            Bounds b = new Bounds(mVertices[0], Vector3.zero);
            for (int i = 1; i < mVertices.Length; i++) b.Encapsulate(mVertices[i]);
            bounds = b;
        }

        /// <summary>Each vertex normal is the normalized sum of the face normals of its triangles.</summary>
        public void RecalculateNormals()
        {
            Vector3[] n = new Vector3[mVertices.Length];
            for (int i = 0; i + 2 < mTriangles.Length; i += 3)
            {
                int a = mTriangles[i], b = mTriangles[i + 1], c = mTriangles[i + 2];
                Vector3 face = Vector3.Cross(mVertices[b] - mVertices[a], mVertices[c] - mVertices[a]).normalized;
                n[a] += face; n[b] += face; n[c] += face;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            mNormals = n;
        }

        /// <summary>Replaces this mesh's data with all the given meshes, each moved by its matrix, in one submesh.</summary>
        public void CombineMeshes(CombineInstance[] combine)
        {
            List<Vector3> verts = new List<Vector3>(), norms = new List<Vector3>();
            List<Vector2> uvs = new List<Vector2>(), uvs1 = new List<Vector2>(), uvs2 = new List<Vector2>();
            List<Color> cols = new List<Color>();
            List<int> tris = new List<int>();
            foreach (CombineInstance ci in combine)
            {
                Mesh m = ci.mesh;
                if (m == null) continue;
                int offset = verts.Count;
                foreach (Vector3 v in m.mVertices) verts.Add(ci.transform.MultiplyPoint3x4(v));
                foreach (Vector3 v in m.mNormals) norms.Add(ci.transform.MultiplyVector(v).normalized);
                uvs.AddRange(m.mUv); uvs1.AddRange(m.mUv1); uvs2.AddRange(m.mUv2); cols.AddRange(m.mColors);
                foreach (int t in m.mTriangles) tris.Add(t + offset);
            }
            mVertices = verts.ToArray();
            mNormals = norms.Count == verts.Count ? norms.ToArray() : new Vector3[0];
            mUv = uvs.Count == verts.Count ? uvs.ToArray() : new Vector2[0];
            mUv1 = uvs1.Count == verts.Count ? uvs1.ToArray() : new Vector2[0];
            mUv2 = uvs2.Count == verts.Count ? uvs2.ToArray() : new Vector2[0];
            mColors = cols.Count == verts.Count ? cols.ToArray() : new Color[0];
            mTriangles = tris.ToArray();
            RecalculateBounds();
        }
    }

    /// <summary>
    /// Holds the mesh its GameObject's MeshRenderer draws.
    /// </summary>
    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }

        /// <summary>As in Unity, the first access gives this filter its own copy of the shared mesh.</summary>
        public Mesh mesh
        {
            get
            {
                Mesh m = sharedMesh;
                // With no shared mesh this getter returns null, unlike Unity, which creates a new
                // empty mesh, assigns it to the filter and returns it.
                if (m != null && !ReferenceEquals(m.mOwner, this))
                {
                    m = new Mesh(m);
                    m.name = sharedMesh.name + " Instance";
                    m.mOwner = this;
                    sharedMesh = m;
                }
                return m;
            }
            set
            {
                if (value != null) value.mOwner = this;
                sharedMesh = value;
            }
        }
    }

    /// <summary>
    /// One mesh and its matrix for Mesh.CombineMeshes.
    /// </summary>
    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public Matrix4x4 transform { get; set; }
    }
}
