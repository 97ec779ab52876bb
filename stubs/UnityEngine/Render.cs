// Plain stand-in for Unity's rendering parts (ParticleSystem, renderers, Shader, Material, Mesh,
// textures, Graphics): not the engine. Nothing is drawn; meshes keep only their triangle lists.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        [NonSerialized]
        private bool m_Playing;

        public bool isPlaying => m_Playing && running;

        public void Play()
        {
            m_Playing = running;
        }

        public void Stop()
        {
            m_Playing = false;
        }

        internal override void EngineDisable()
        {
            base.EngineDisable();
            m_Playing = false;
        }
    }

    public class Renderer : Component
    {
        public bool enabled
        {
            get { return m_Enabled; }
            set { SetEnabled(value); }
        }
    }

    public sealed class TrailRenderer : Renderer
    {
    }

    public sealed class MeshRenderer : Renderer
    {
        private Material m_Material;
        [NonSerialized]
        private bool m_Instanced;

        /// <summary>
        /// As in Unity, the first read gives this renderer its own copy of the assigned material.
        /// </summary>
        public Material material
        {
            get
            {
                if (!m_Instanced && m_Material != null)
                {
                    m_Material = new Material(m_Material);
                    m_Instanced = true;
                }
                return m_Material;
            }
            set
            {
                m_Material = value;
                m_Instanced = true;
            }
        }
    }

    public sealed class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;

        /// <summary>
        /// Copies the shared mesh's submeshes into mesh.
        /// </summary>
        public void BakeMesh(Mesh mesh, bool useScale)
        {
            // Only the submesh triangle lists are copied, and useScale is ignored. Unity bakes the
            // skinned vertices into the mesh, and useScale decides whether the renderer's scale is
            // applied to them.
            mesh.subMeshCount = sharedMesh == null ? 0 : sharedMesh.subMeshCount;
            for (int i = 0; i < mesh.subMeshCount; i++)
                mesh.SetTriangles(sharedMesh.GetTriangles(i), i);
        }
    }

    public sealed class Shader : Object
    {
        private Shader()
        {
        }

        public static Shader Find(string name)
        {
            // Any name gives a new Shader, so this never returns null. Unity returns null when no
            // shader of that name is found.
            return new Shader { name = name };
        }
    }

    public class Material : Object
    {
        private readonly Shader m_Shader;
        private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();

        public Material(Shader shader)
        {
            m_Shader = shader;
        }

        public Material(Material source)
        {
            m_Shader = source.m_Shader;
            m_Floats = new Dictionary<string, float>(source.m_Floats);
            name = source.name;
        }

        public void SetFloat(string name, float value)
        {
            m_Floats[name] = value;
        }

        public float GetFloat(string name)
        {
            return m_Floats.TryGetValue(name, out float value) ? value : 0;
        }
    }

    public sealed class Mesh : Object
    {
        private readonly List<int[]> m_SubMeshes = new List<int[]>();

        public Mesh()
        {
        }

        // Growing adds empty submeshes; shrinking drops the last ones.
        public int subMeshCount
        {
            get { return m_SubMeshes.Count; }
            set
            {
                while (m_SubMeshes.Count < value)
                    m_SubMeshes.Add(new int[0]);
                if (m_SubMeshes.Count > value)
                    m_SubMeshes.RemoveRange(Math.Max(0, value), m_SubMeshes.Count - Math.Max(0, value));
            }
        }

        public int[] GetTriangles(int submesh)
        {
            if (submesh < 0 || submesh >= m_SubMeshes.Count)
            {
                Debug.LogError("Failed getting triangles. Submesh index is out of bounds.");
                return new int[0];
            }
            return (int[])m_SubMeshes[submesh].Clone();
        }

        // Null clears the submesh; an index past the count grows it.
        public void SetTriangles(int[] triangles, int submesh)
        {
            if (submesh >= m_SubMeshes.Count)
                subMeshCount = submesh + 1;
            m_SubMeshes[submesh] = triangles == null ? new int[0] : (int[])triangles.Clone();
        }

        public void SetTriangles(List<int> triangles, int submesh)
        {
            SetTriangles(triangles == null ? null : triangles.ToArray(), submesh);
        }
    }

    public class Texture : Object
    {
        protected Texture()
        {
        }
    }

    public sealed class Texture2D : Texture
    {
        /// <summary>
        /// Width and height are ignored, and the texture keeps no size or pixels. Unity creates a
        /// texture of that size.
        /// </summary>
        public Texture2D(int width, int height)
        {
        }
    }

    public static class Graphics
    {
        /// <summary>
        /// Host-side: the draws since the host last reset it.
        /// </summary>
        public static int drawCount;

        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer)
        {
            drawCount++;
        }
    }
}
