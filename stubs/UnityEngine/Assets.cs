// Stand-in for the Unity engine (UnityEngine): the art assets (Texture, Texture2D, Sprite,
// Material, Shader, MaterialPropertyBlock, Mesh, AudioClip, AnimationClip,
// RuntimeAnimatorController, AssetBundle) as plain holders of what is set on them; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        Color[] m_Pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            m_Pixels = new Color[Math.Max(0, width * height)];
        }

        /// <summary>
        /// An array of the wrong length is silently ignored here, while Unity reports an error. A
        /// matching array is copied, so later changes to the caller's array don't reach the
        /// texture.
        /// </summary>
        public void SetPixels(Color[] colors) { if (colors != null && colors.Length == m_Pixels.Length) m_Pixels = (Color[])colors.Clone(); }
        public void Apply() { }

        /// <summary>Takes the size from a PNG or JPEG header; the pixels are not decoded headless.</summary>
        public bool LoadImage(byte[] data)
        {
            int w, h;
            if (!ImageSize(data, out w, out h)) return false;
            width = w;
            height = h;
            m_Pixels = new Color[w * h];
            return true;
        }

        static bool ImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null) return false;
            // PNG: signature, then the IHDR chunk with big-endian width and height
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
                h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                return w > 0 && h > 0;
            }
            // JPEG: walk the segments to a start-of-frame marker (C0..CF but C4, C8, CC)
            if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < d.Length && d[i] == 0xFF)
                {
                    byte marker = d[i + 1];
                    int len = (d[i + 2] << 8) | d[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        h = (d[i + 5] << 8) | d[i + 6];
                        w = (d[i + 7] << 8) | d[i + 8];
                        return w > 0 && h > 0;
                    }
                    i += 2 + len;
                }
            }
            return false;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Vector4 border { get; private set; }
        /// <summary>
        /// Always centered on the origin here, while Unity offsets the center by the pivot, so only
        /// a sprite pivoted in its middle gets the same bounds as in Unity.
        /// </summary>
        public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f)); } }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
        }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();

        /// <summary>
        /// Never null here, and each call makes a new Shader, while Unity returns null for a name
        /// it does not find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
        public static int PropertyToID(string name)
        {
            int id;
            // Ids count up from 1 in the order names are first asked for: the first name gets 1,
            // the next new one 2. So they are not Unity's values, and they hold only within one
            // run.
            if (!s_Ids.TryGetValue(name, out id)) s_Ids[name] = id = s_Ids.Count + 1;
            return id;
        }
        internal static string NameOf(int id)
        {
            foreach (var p in s_Ids) if (p.Value == id) return p.Key;
            return "#" + id;
        }
    }

    /// <summary>Named values (colors, floats, vectors, textures) as a material or a property block holds them.</summary>
    internal sealed class PropertyValues
    {
        internal readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();
        internal T Get<T>(string name, T fallback) { object v; return m_Values.TryGetValue(name, out v) && v is T t ? t : fallback; }
        internal void CopyFrom(PropertyValues o) { foreach (var p in o.m_Values) m_Values[p.Key] = p.Value; }
    }

    public class Material : Object
    {
        internal readonly PropertyValues m_Props = new PropertyValues();

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader;
            m_Props.CopyFrom(source.m_Props);
            renderQueue = source.renderQueue;
            name = source.name;
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = -1;
        public Texture mainTexture { get { return m_Props.Get<Texture>("_MainTex", null); } set { m_Props.m_Values["_MainTex"] = value; } }
        public Vector2 mainTextureScale { get { return m_Props.Get("_MainTex_ST", Vector2.one); } set { m_Props.m_Values["_MainTex_ST"] = value; } }
        public void SetColor(int nameID, Color value) { m_Props.m_Values[Shader.NameOf(nameID)] = value; }
        public void SetColor(string name, Color value) { m_Props.m_Values[name] = value; }
        public Color GetColor(string name) { return m_Props.Get(name, default(Color)); }
        public void SetFloat(string name, float value) { m_Props.m_Values[name] = value; }
        public float GetFloat(string name) { return m_Props.Get(name, 0f); }
        public void SetTexture(string name, Texture value) { m_Props.m_Values[name] = value; }
        public Texture GetTexture(string name) { return m_Props.Get<Texture>(name, null); }
        public void SetVector(string name, Vector4 value) { m_Props.m_Values[name] = value; }
        public Vector4 GetVector(string name) { return m_Props.Get(name, Vector4.zero); }

        /// <summary>No shader passes run headless: SetPass answers false.</summary>
        public int passCount { get { return shader == null ? 0 : 1; } }
        public bool SetPass(int pass) { return false; }
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly PropertyValues m_Props = new PropertyValues();

        public void Clear() { m_Props.m_Values.Clear(); }
        public void SetColor(string name, Color value) { m_Props.m_Values[name] = value; }
        public void SetColor(int nameID, Color value) { SetColor(Shader.NameOf(nameID), value); }
        public void SetFloat(string name, float value) { m_Props.m_Values[name] = value; }
        public void SetTexture(string name, Texture value) { m_Props.m_Values[name] = value; }
        public void SetVector(int nameID, Vector4 value) { m_Props.m_Values[Shader.NameOf(nameID)] = value; }
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public int[] triangles { get; set; } = new int[0];
        public int subMeshCount { get { return triangles.Length > 0 ? 1 : 0; } }
        public Bounds bounds { get; set; }

        public void MarkDynamic() { }
        public void Clear() { Clear(true); }
        public void Clear(bool keepVertexLayout) { vertices = new Vector3[0]; uv = new Vector2[0]; triangles = new int[0]; }
        public void SetVertices(List<Vector3> inVertices) { vertices = inVertices.ToArray(); RecalculateBounds(); }
        /// <summary>
        /// Only channel 0 is kept here; Unity stores the other UV channels too, while this stub
        /// drops them.
        /// </summary>
        public void SetUVs(int channel, List<Vector2> uvs) { if (channel == 0) uv = uvs.ToArray(); }
        public void SetTriangles(List<int> indices, int submesh)
        {
            foreach (var i in indices)
                if (i < 0 || i >= vertices.Length) throw new ArgumentException("Mesh.SetTriangles: an index is out of the vertex range");
            triangles = indices.ToArray();
        }
        public void UploadMeshData(bool markNoLongerReadable) { }
        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = new Bounds(); return; }
            var b = new Bounds(vertices[0], Vector3.zero);
            foreach (var v in vertices) b.Encapsulate(v);
            bounds = b;
        }
    }

    public sealed class AudioClip : Object
    {
        public float length { get; internal set; }
        public int samples { get; internal set; }
        public int channels { get; internal set; } = 1;
    }

    public sealed class AnimationClip : Object
    {
        public float length { get; set; }
    }

    public class RuntimeAnimatorController : Object
    {
    }

    /// <summary>Holds the clips put in place of the controller's clips, by original clip name.</summary>
    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        readonly Dictionary<string, AnimationClip> m_Overrides = new Dictionary<string, AnimationClip>();
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public AnimationClip this[string name]
        {
            get { AnimationClip c; return m_Overrides.TryGetValue(name, out c) ? c : null; }
            set { m_Overrides[name] = value; }
        }
    }

    public class AssetBundle : Object
    {
        public void Unload(bool unloadAllLoadedObjects) { }
        /// <summary>A headless bundle holds no assets: the request completes at the next frame with none.</summary>
        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
        {
            var req = new AssetBundleRequest();
            Headless.Engine.AtFrameStart(req.Complete);
            return req;
        }
    }
}
