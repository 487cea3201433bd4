// Stand-in for Unity's rendering classes (UnityEngine): Renderer, MeshRenderer, MeshFilter, Mesh, Material, Shader,
// Texture2D, TextMesh, Font, Light. Nothing is drawn: each keeps its values; a mesh really holds and merges its arrays.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    /// <summary>
    /// Renderers compute bounds from their mesh or text and copy materials on first use.
    /// Texture2D's constructor ignores format and mipmap, which Unity keeps.
    /// </summary>
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, PVRTC_RGBA4 = 33 }
    public enum TextureWrapMode { Repeat, Clamp }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material[] mMaterials = new Material[0];

        public Material sharedMaterial
        {
            get { return mMaterials.Length > 0 ? mMaterials[0] : null; }
            set { if (mMaterials.Length == 0) mMaterials = new Material[1]; mMaterials[0] = value; }
        }
        public Material[] sharedMaterials { get { return (Material[])mMaterials.Clone(); } set { mMaterials = value == null ? new Material[0] : (Material[])value.Clone(); } }
        /// <summary>The renderer's own copy of its first material, made on first use.</summary>
        public Material material
        {
            get { return mMaterials.Length == 0 ? null : mMaterials[0] = Own(mMaterials[0]); }
            set { sharedMaterial = value; }
        }
        public Material[] materials
        {
            get { for (int i = 0; i < mMaterials.Length; i++) mMaterials[i] = Own(mMaterials[i]); return sharedMaterials; }
            set { sharedMaterials = value; }
        }
        Material Own(Material m)
        {
            if (m == null || m.owner == this) return m;
            return new Material(m) { name = m.name + " (Instance)", owner = this };
        }

        public Bounds bounds
        {
            get
            {
                TextMesh text = GetComponent<TextMesh>();
                if (text != null)
                {
                    string[] lines = (text.text ?? string.Empty).Split('\n');
                    // Text bounds are characterSize per character and per line, whereas Unity
                    // measures them from the font's glyphs.
                    return new Bounds(transform.position, new Vector3(lines.Max(l => l.Length) * text.characterSize, lines.Length * text.characterSize, 0f));
                }
                MeshFilter filter = GetComponent<MeshFilter>();
                if (filter == null || filter.mesh == null || filter.mesh.vertices.Length == 0) return new Bounds(transform.position, Vector3.zero);
                Matrix4x4 m = transform.localToWorldMatrix;
                Bounds b = new Bounds(m.MultiplyPoint3x4(filter.mesh.vertices[0]), Vector3.zero);
                foreach (Vector3 v in filter.mesh.vertices) b.Encapsulate(m.MultiplyPoint3x4(v));
                return b;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public struct CombineInstance
    {
        public Mesh mesh;
        public int subMeshIndex;
        public Matrix4x4 transform;
    }

    public sealed class Mesh : Object
    {
        List<int[]> mSubMeshes = new List<int[]> { new int[0] };
        Vector3[] mVertices = new Vector3[0];

        public Vector3[] vertices { get { return (Vector3[])mVertices.Clone(); } set { mVertices = (Vector3[])value.Clone(); } }
        /// <summary>
        /// uv and normals hand out and keep the caller's array itself, while Unity's Mesh getters
        /// and setters copy, so editing a returned array here changes this mesh.
        /// </summary>
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public int[] triangles
        {
            get { return mSubMeshes.SelectMany(s => s).ToArray(); }
            set { mSubMeshes = new List<int[]> { (int[])value.Clone() }; }
        }
        public int subMeshCount
        {
            get { return mSubMeshes.Count; }
            set
            {
                while (mSubMeshes.Count < value) mSubMeshes.Add(new int[0]);
                if (mSubMeshes.Count > value) mSubMeshes.RemoveRange(value, mSubMeshes.Count - value);
            }
        }
        public void SetTriangles(int[] triangles, int submesh)
        {
            // A sub-mesh index past the end grows the mesh here, while Unity logs an error and
            // sets nothing unless subMeshCount was raised first.
            if (submesh >= mSubMeshes.Count) subMeshCount = submesh + 1;
            mSubMeshes[submesh] = (int[])triangles.Clone();
        }
        public Bounds bounds
        {
            get
            {
                if (mVertices.Length == 0) return new Bounds();
                Bounds b = new Bounds(mVertices[0], Vector3.zero);
                foreach (Vector3 v in mVertices) b.Encapsulate(v);
                return b;
            }
        }

        public void RecalculateNormals()
        {
            Vector3[] n = new Vector3[mVertices.Length];
            foreach (int[] tris in mSubMeshes)
                for (int i = 0; i + 2 < tris.Length; i += 3)
                {
                    Vector3 f = Vector3.Cross(mVertices[tris[i + 1]] - mVertices[tris[i]], mVertices[tris[i + 2]] - mVertices[tris[i]]);
                    n[tris[i]] += f; n[tris[i + 1]] += f; n[tris[i + 2]] += f;
                }
            normals = n.Select(v => v.normalized).ToArray();
        }

        /// <summary>Merges the meshes' vertex and index arrays into this one (one sub-mesh each, or one in all).</summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true)
        {
            List<Vector3> verts = new List<Vector3>(), norms = new List<Vector3>();
            List<Vector2> uvs = new List<Vector2>();
            List<int[]> subs = new List<int[]>();
            foreach (CombineInstance ci in combine)
            {
                if (ci.mesh == null) continue;
                int offset = verts.Count;
                verts.AddRange(ci.mesh.mVertices.Select(v => useMatrices ? ci.transform.MultiplyPoint(v) : v));
                uvs.AddRange(ci.mesh.uv.Length == ci.mesh.mVertices.Length ? ci.mesh.uv : new Vector2[ci.mesh.mVertices.Length]);
                // Normals are copied without the instance matrix, while Unity transforms them
                // along with the vertices.
                norms.AddRange(ci.mesh.normals.Length == ci.mesh.mVertices.Length ? ci.mesh.normals : new Vector3[ci.mesh.mVertices.Length]);
                subs.Add(ci.mesh.mSubMeshes[ci.subMeshIndex].Select(i => i + offset).ToArray());
            }
            mVertices = verts.ToArray();
            uv = uvs.ToArray();
            normals = norms.ToArray();
            mSubMeshes = mergeSubMeshes || subs.Count == 0 ? new List<int[]> { subs.SelectMany(s => s).ToArray() } : subs;
        }
    }

    public class Shader : Object
    {
        public Shader(string name) { this.name = name; }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat format = TextureFormat.RGBA32, bool mipmap = true)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>Reads width and height from a PNG's header; false for other bytes.</summary>
        public bool LoadImage(byte[] data)
        {
            // JPEG data returns false here, though Unity decodes JPEG as well as PNG, and no
            // pixels are read.
            byte[] sig = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
            if (data == null || data.Length < 24 || !data.Take(8).SequenceEqual(sig)) return false;
            width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return true;
        }
    }

    public class Material : Object
    {
        internal Renderer owner;
        public readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        /// <summary>A material from shader text: its name is the shader's quoted name.</summary>
        public Material(string contents)
        {
            Match m = Regex.Match(contents ?? string.Empty, "Shader\\s*\"([^\"]*)\"");
            shader = new Shader(m.Success ? m.Groups[1].Value : contents);
            name = shader.name;
        }
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            color = source.color;
            foreach (var f in source.floats) floats[f.Key] = f.Value;
            foreach (var t in source.textures) textures[t.Key] = t.Value;
        }

        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
        public void SetTexture(string propertyName, Texture texture) { textures[propertyName] = texture; }
        public Texture GetTexture(string propertyName) { return textures.TryGetValue(propertyName, out Texture t) ? t : null; }
    }

    public sealed class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
    }

    [RequireComponent(typeof(MeshRenderer))]
    public class TextMesh : Component
    {
        public Font font;
        public string text = string.Empty;
        public float offsetZ { get; set; }
        public float characterSize { get; set; } = 1f;
    }

    public sealed class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }
}
