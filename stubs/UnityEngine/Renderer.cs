// Stand-in for the Unity engine: UnityEngine.Renderer and UnityEngine.MeshRenderer.
namespace UnityEngine
{
    /// <summary>
    /// Draws its GameObject. Keeps its materials and reports world bounds: those of the TextMesh
    /// text or the MeshFilter mesh on the same object, else a zero-size box at the position.
    /// Nothing is drawn headless.
    /// </summary>
    public class Renderer : Component
    {
        Material[] mMaterials = new Material[0];

        public bool enabled { get; set; } = true;

        /// <summary>As in Unity: enabled on an active object, with its bounds in the view of an enabled camera.</summary>
        public bool isVisible
        {
            get
            {
                if (!enabled || !gameObject.activeInHierarchy) return false;
                foreach (GameObject go in Engine.Objects)
                {
                    Camera cam = go.activeInHierarchy ? go.GetComponent<Camera>() : null;
                    if (cam != null && cam.enabled && cam.Sees(bounds)) return true;
                }
                return false;
            }
        }

        public Material sharedMaterial
        {
            get { return mMaterials.Length > 0 ? mMaterials[0] : null; }
            set
            {
                Material[] m = mMaterials.Length > 0 ? (Material[])mMaterials.Clone() : new Material[1];
                m[0] = value;
                mMaterials = m;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])mMaterials.Clone(); }
            set { mMaterials = (Material[])value.Clone(); }
        }

        /// <summary>As in Unity, the first access gives this renderer its own copy of the shared material.</summary>
        public Material material
        {
            get
            {
                Material m = sharedMaterial;
                if (m != null && !ReferenceEquals(m.mOwner, this))
                {
                    m = OwnCopy(m);
                    sharedMaterial = m;
                }
                return m;
            }
            set { sharedMaterial = value; }
        }

        /// <summary>Like material, for every material of the renderer.</summary>
        public Material[] materials
        {
            get
            {
                Material[] m = (Material[])mMaterials.Clone();
                for (int i = 0; i < m.Length; i++)
                    if (m[i] != null && !ReferenceEquals(m[i].mOwner, this)) m[i] = OwnCopy(m[i]);
                mMaterials = m;
                return (Material[])m.Clone();
            }
            set { sharedMaterials = value; }
        }

        Material OwnCopy(Material shared)
        {
            Material m = new Material(shared);
            m.name = shared.name + " (Instance)";
            m.mOwner = this;
            return m;
        }

        public Bounds bounds
        {
            get
            {
                TextMesh text = GetComponent<TextMesh>();
                if (text != null) return ToWorld(text.LocalBounds());
                MeshFilter filter = GetComponent<MeshFilter>();
                if (filter != null && filter.sharedMesh != null) return ToWorld(filter.sharedMesh.bounds);
                return new Bounds(transform.position, Vector3.zero);
            }
        }

        /// <summary>The world-space box around the eight corners of a local box.</summary>
        Bounds ToWorld(Bounds local)
        {
            Vector3 lo = local.min, hi = local.max;
            Bounds b = new Bounds(transform.TransformPoint(lo), Vector3.zero);
            for (int i = 1; i < 8; i++)
                b.Encapsulate(transform.TransformPoint(new Vector3((i & 1) != 0 ? hi.x : lo.x, (i & 2) != 0 ? hi.y : lo.y, (i & 4) != 0 ? hi.z : lo.z)));
            return b;
        }
    }

    /// <summary>
    /// Renders the mesh of the MeshFilter on the same GameObject.
    /// </summary>
    public class MeshRenderer : Renderer
    {
    }
}
