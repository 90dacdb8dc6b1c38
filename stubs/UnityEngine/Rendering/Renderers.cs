// Stand-in for the Unity engine's Renderer family, Mesh and MeshFilter: nothing is drawn; renderers hold
// their materials (a blank placeholder material to begin with) and report bounds.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] m_Materials = { new Material(new Shader("Default")) };
        bool m_Instanced;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; m_Instanced = false; }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = (Material[])value.Clone(); m_Instanced = false; }
        }

        /// <summary>The renderer's own copies of its materials, made on first use.</summary>
        public Material material
        {
            get { Instance(); return sharedMaterial; }
            set { sharedMaterial = value; m_Instanced = true; }
        }

        public Material[] materials
        {
            get { Instance(); return sharedMaterials; }
            set { sharedMaterials = value; m_Instanced = true; }
        }

        void Instance()
        {
            if (m_Instanced) return;
            m_Instanced = true;
            for (int i = 0; i < m_Materials.Length; i++)
                if (m_Materials[i] != null) m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
        }

        internal override void EngineCloned(Component source)
        {
            m_Materials = (Material[])((Renderer)source).m_Materials.Clone();
        }

        public Bounds bounds { get { return WorldBounds(); } }

        internal virtual Mesh BoundsMesh { get { return null; } }

        /// <summary>The world box of the mesh's bounds, or a point at the object's position without a mesh.</summary>
        Bounds WorldBounds()
        {
            Mesh mesh = BoundsMesh;
            if (mesh == null) return new Bounds(transform.position, Vector3.zero);
            Matrix4x4 m = transform.localToWorldMatrix;
            Bounds local = mesh.bounds;
            Vector3 c = local.center, e = local.extents;
            Bounds b = new Bounds(m.MultiplyPoint3x4(c), Vector3.zero);
            for (int i = 0; i < 8; i++)
                b.Encapsulate(m.MultiplyPoint3x4(c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
            return b;
        }
    }

    public class MeshRenderer : Renderer
    {
        internal override Mesh BoundsMesh
        {
            get { MeshFilter f = gameObject.GetComponent<MeshFilter>(); return f != null ? f.sharedMesh : null; }
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Transform[] bones { get; set; } = new Transform[0];
        public Mesh sharedMesh { get; set; }

        internal override Mesh BoundsMesh { get { return sharedMesh; } }
    }

    public class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];

        /// <summary>Setting the vertices recalculates the bounds.</summary>
        public Vector3[] vertices
        {
            get { return (Vector3[])m_Vertices.Clone(); }
            set { m_Vertices = (Vector3[])value.Clone(); RecalculateBounds(); }
        }

        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public Bounds bounds { get; set; }

        public void RecalculateBounds()
        {
            Bounds b = new Bounds(m_Vertices.Length > 0 ? m_Vertices[0] : Vector3.zero, Vector3.zero);
            foreach (Vector3 v in m_Vertices) b.Encapsulate(v);
            bounds = b;
        }

        /// <summary>Normals are only used for drawing, which is not done.</summary>
        public void RecalculateNormals() { }
        /// <summary>
        /// Optimize leaves the mesh as it is here, whereas Unity reorders the mesh's vertex and
        /// index data for faster rendering.
        /// </summary>
        public void Optimize() { }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        /// <summary>
        /// Unity's MeshFilter.mesh makes and keeps the filter's own copy of the shared mesh on
        /// first use. This stub returns the shared mesh itself, so changes through mesh reach every
        /// filter that shares that mesh.
        /// </summary>
        public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
    }

    public class LensFlare : Behaviour
    {
    }

    public class GUIText : Behaviour
    {
        public string text { get; set; } = "";
    }
}
