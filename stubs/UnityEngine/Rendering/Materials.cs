// Stand-in for the Unity engine's Shader, Material, Texture and Texture2D: they hold their properties; nothing
// is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, object> s_Globals = new Dictionary<string, object>();
        static readonly Dictionary<string, Shader> s_Found = new Dictionary<string, Shader>();

        internal Shader(string name) { this.name = name; }

        /// <summary>The shader of that name: a placeholder, the same one for each name.</summary>
        public static Shader Find(string name)
        {
            Shader s;
            // Unity's Shader.Find gives null for a name it cannot find; this stub makes and caches
            // a placeholder for any name, so Find never gives null here.
            if (!s_Found.TryGetValue(name, out s) || s == null) s_Found[name] = s = new Shader(name);
            return s;
        }

        public static int globalMaximumLOD { get; set; } = int.MaxValue;
        public static void SetGlobalColor(string propertyName, Color color) { s_Globals[propertyName] = color; }

        internal static void Reset()
        {
            s_Globals.Clear();
            s_Found.Clear();
            globalMaximumLOD = int.MaxValue;
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>A texture of the image's size (PNG header), or 8 x 8 when the bytes are no PNG image.</summary>
        internal static Texture2D FromImage(byte[] data)
        {
            if (data != null && data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G')
                return new Texture2D(BigEndian(data, 16), BigEndian(data, 20));
            return new Texture2D(8, 8);
        }

        static int BigEndian(byte[] b, int i) { return b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3]; }
    }

    /// <summary>A material; the stand-in shader has the properties _Color (white) and _MainTex.</summary>
    public class Material : Object
    {
        Dictionary<string, object> m_Props = new Dictionary<string, object>();

        public Material(Shader shader)
        {
            this.shader = shader;
            m_Props["_Color"] = Color.white;
            m_Props["_MainTex"] = null;
        }

        public Material(Material source)
        {
            shader = source.shader;
            m_Props = new Dictionary<string, object>(source.m_Props);
            name = source.name;
        }

        internal override Object CloneAsset() { return new Material(this); }

        public Shader shader { get; set; }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetVector("_MainTex_Offset"); } set { SetTextureOffset("_MainTex", value); } }
        public Vector2 mainTextureScale
        {
            get { return m_Props.ContainsKey("_MainTex_Scale") ? (Vector2)GetVector("_MainTex_Scale") : Vector2.one; }
            set { SetTextureScale("_MainTex", value); }
        }

        /// <summary>
        /// Here HasProperty is true for _Color, _MainTex and any name that was ever set, including
        /// the _Offset and _Scale keys that the texture setters add. Unity answers from the
        /// properties the material's shader declares instead.
        /// </summary>
        public bool HasProperty(string propertyName) { return m_Props.ContainsKey(propertyName); }

        T Get<T>(string name)
        {
            object v;
            return m_Props.TryGetValue(name, out v) && v is T ? (T)v : default(T);
        }

        public void SetColor(string propertyName, Color color) { m_Props[propertyName] = color; }
        public Color GetColor(string propertyName) { return Get<Color>(propertyName); }
        public void SetFloat(string propertyName, float value) { m_Props[propertyName] = value; }
        public void SetVector(string propertyName, Vector4 vector) { m_Props[propertyName] = vector; }
        public Vector4 GetVector(string propertyName) { return Get<Vector4>(propertyName); }
        public void SetTexture(string propertyName, Texture texture) { m_Props[propertyName] = texture; }
        public Texture GetTexture(string propertyName) { return Get<Texture>(propertyName); }
        public Vector2 GetTextureOffset(string propertyName) { return GetVector(propertyName + "_Offset"); }
        public void SetTextureOffset(string propertyName, Vector2 offset) { m_Props[propertyName + "_Offset"] = (Vector4)offset; }
        public void SetTextureScale(string propertyName, Vector2 scale) { m_Props[propertyName + "_Scale"] = (Vector4)scale; }
    }
}
