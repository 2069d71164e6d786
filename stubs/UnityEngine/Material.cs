// Stand-in for the Unity engine: UnityEngine.Material, UnityEngine.MaterialPropertyBlock and UnityEngine.Shader.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A shader and its property values, kept by property name ("_Color" is color, "_MainTex"
    /// mainTexture). Nothing is drawn headless.
    /// </summary>
    public class Material : Object
    {
        internal object mOwner;
        Dictionary<string, Color> mColors = new Dictionary<string, Color>();
        Dictionary<string, float> mFloats = new Dictionary<string, float>();
        Dictionary<string, Vector4> mVectors = new Dictionary<string, Vector4>();
        Dictionary<string, Texture> mTextures = new Dictionary<string, Texture>();
        Dictionary<string, Vector2> mOffsets = new Dictionary<string, Vector2>();
        Dictionary<string, Vector2> mScales = new Dictionary<string, Vector2>();

        public Shader shader { get; set; }

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            mColors = new Dictionary<string, Color>(source.mColors);
            mFloats = new Dictionary<string, float>(source.mFloats);
            mVectors = new Dictionary<string, Vector4>(source.mVectors);
            mTextures = new Dictionary<string, Texture>(source.mTextures);
            mOffsets = new Dictionary<string, Vector2>(source.mOffsets);
            mScales = new Dictionary<string, Vector2>(source.mScales);
        }

        /// <summary>"_Color"; white until set, as the shaders' default.</summary>
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        public void SetColor(string propertyName, Color color) { mColors[propertyName] = color; }

        public Color GetColor(string propertyName)
        {
            Color c;
            return mColors.TryGetValue(propertyName, out c) ? c : Color.white;
        }

        public void SetFloat(string propertyName, float value) { mFloats[propertyName] = value; }

        public void SetVector(string propertyName, Vector4 vector) { mVectors[propertyName] = vector; }

        public void SetTexture(string propertyName, Texture texture) { mTextures[propertyName] = texture; }

        public Texture GetTexture(string propertyName)
        {
            Texture t;
            return mTextures.TryGetValue(propertyName, out t) ? t : null;
        }

        public void SetTextureOffset(string propertyName, Vector2 offset) { mOffsets[propertyName] = offset; }

        public void SetTextureScale(string propertyName, Vector2 scale) { mScales[propertyName] = scale; }
    }

    /// <summary>
    /// Per-draw property overrides for Graphics.DrawMesh, kept by property id.
    /// </summary>
    public class MaterialPropertyBlock
    {
        Dictionary<int, Color> mColors = new Dictionary<int, Color>();

        public void AddColor(int nameID, Color value) { mColors[nameID] = value; }

        public void Clear() { mColors.Clear(); }
    }

    /// <summary>
    /// A shader, known only by its name. Find gives the same Shader for the same name.
    /// </summary>
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> sShaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> sPropertyIds = new Dictionary<string, int>();

        public static Shader Find(string name)
        {
            Shader s;
            // An unknown name makes and keeps a new Shader in this stub, so Find never returns
            // null, unlike Unity, which returns null when no shader of that name exists.
            if (!sShaders.TryGetValue(name, out s))
            {
                s = new Shader();
                s.name = name;
                sShaders[name] = s;
            }
            return s;
        }

        /// <summary>A number unique to the property name.</summary>
        public static int PropertyToID(string name)
        {
            int id;
            if (!sPropertyIds.TryGetValue(name, out id))
            {
                id = sPropertyIds.Count + 1;
                sPropertyIds[name] = id;
            }
            return id;
        }
    }
}
