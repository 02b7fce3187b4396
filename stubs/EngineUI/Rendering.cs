// Stand-in for the Unity engine's Renderer, MeshRenderer, Material, Canvas and Camera (not the real engine):
// nothing is drawn; what the scripts set is kept.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Material : Object
    {
        internal readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();

        // A blank asset, as the engine makes for a field the missing scene (or bundle) would have set.
        protected Material() { }

        public void SetVector(string name, Vector4 value) => vectors[name] = value;
    }

    public abstract class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField, HideInInspector] Material[] m_Materials = new Material[0];

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        // The first material, or null when the renderer has none.
        public Material material
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = value;
            }
        }

        public Material[] materials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value ?? new Material[0]; }
        }

        internal override string Describe() => m_Enabled ? null : "[hidden]";
    }

    public class MeshRenderer : Renderer { }

    public class Canvas : Behaviour
    {
        internal override string Describe() => enabled ? null : "[hidden]";
    }

    [Flags]
    public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }

    public class Camera : Behaviour
    {
        const float FieldOfView = 60f;

        [SerializeField] DepthTextureMode m_DepthTextureMode;

        public DepthTextureMode depthTextureMode
        {
            get { return m_DepthTextureMode; }
            set { m_DepthTextureMode = value; }
        }

        internal override string Describe() => m_DepthTextureMode == DepthTextureMode.None ? null : "[depth " + m_DepthTextureMode + "]";

        // The enabled camera on an active object tagged "MainCamera".
        public static Camera main => EngineLoop.ActiveObjects().Where(g => g.tag == "MainCamera")
            .SelectMany(g => g.GetComponents<Camera>()).FirstOrDefault(c => c.enabled);

        // A ray from the camera through a screen point (pixels from the bottom left), for a
        // perspective camera with a vertical field of view of 60 degrees.
        public Ray ScreenPointToRay(Vector3 position)
        {
            float half = Screen.height / 2f, tan = (float)Math.Tan(FieldOfView * Math.PI / 360);
            var dir = new Vector3((position.x - Screen.width / 2f) / half * tan, (position.y - half) / half * tan, 1f);
            return new Ray(transform.position, transform.rotation * dir);
        }
    }
}
