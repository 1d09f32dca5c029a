// Stand-in for the game engine's rendering components: Camera (its projection maths between world,
// screen and rays are real, nothing is drawn), Light, Renderer/MeshRenderer with their materials,
// Material (holds its properties by name), Shader and RenderSettings. They hold what is set on them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A perspective camera over the whole screen (Screen.width x Screen.height).</summary>
    public class Camera : Behaviour
    {
        /// <summary>Vertical field of view in degrees.</summary>
        public float fieldOfView = 60f;

        /// <summary>The first active and enabled camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in EngineLoop.SceneObjects())
                {
                    if (!go.activeInHierarchy || go.tag != "MainCamera") continue;
                    foreach (Camera c in go.GetComponents<Camera>())
                    {
                        if (c.enabled) return c;
                    }
                }
                return null;
            }
        }

        float TanHalfFov
        {
            get { return (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }
        }

        float Aspect
        {
            get { return Screen.height == 0 ? 1f : (float)Screen.width / Screen.height; }
        }

        /// <summary>The ray from the camera's position through a screen point (pixels, origin bottom left).</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            float nx = Screen.width == 0 ? 0f : position.x / Screen.width * 2f - 1f;
            float ny = Screen.height == 0 ? 0f : position.y / Screen.height * 2f - 1f;
            Vector3 local = new Vector3(nx * TanHalfFov * Aspect, ny * TanHalfFov, 1f);
            return new Ray(transform.position, transform.rotation * local);
        }

        /// <summary>The screen point (pixels) of a world position; z is its depth in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float z = local.z;
            if (Math.Abs(z) < 1e-6f) z = 1e-6f;
            float nx = local.x / (z * TanHalfFov * Aspect);
            float ny = local.y / (z * TanHalfFov);
            return new Vector3((nx + 1f) * 0.5f * Screen.width, (ny + 1f) * 0.5f * Screen.height, local.z);
        }
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1f;
        public float range = 10f;
    }

    public class Shader : Object
    {
        /// <summary>Every shader name is found (shaders are engine data).</summary>
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }
    }

    /// <summary>Holds colour properties by name; color is "_Color" (white for a new material).</summary>
    public class Material : Object
    {
        readonly Shader shader;
        readonly Dictionary<string, Color> colors;

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader == null ? "" : shader.name;
            colors = new Dictionary<string, Color> { { "_Color", Color.white } };
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        /// <summary>A colour never set reads as clear black.</summary>
        public Color GetColor(string propertyName)
        {
            Color c;
            return colors.TryGetValue(propertyName, out c) ? c : default(Color);
        }

        public void SetColor(string propertyName, Color value)
        {
            colors[propertyName] = value;
        }

        protected override Object CloneObject()
        {
            return new Material(this);
        }
    }

    /// <summary>Draws nothing; holds whether it is enabled and its material. As in the engine, reading
    /// material gives this renderer its own copy of a material it shares (set through sharedMaterial
    /// or copied with its object) the first time, so changing it leaves other renderers alone; a
    /// material set through material is used as it is.</summary>
    public class Renderer : Component
    {
        bool enabledFlag = true;
        Material shared;
        bool owned;

        public bool enabled
        {
            get { return enabledFlag; }
            set { enabledFlag = value; }
        }

        public Material sharedMaterial
        {
            get { return shared; }
            set
            {
                shared = value;
                owned = false;
            }
        }

        public Material material
        {
            get
            {
                if (shared == null)
                {
                    shared = new Material(Shader.Find("Standard")) { name = "Default-Material (Instance)" };
                    owned = true;
                }
                else if (!owned)
                {
                    shared = new Material(shared) { name = shared.name + " (Instance)" };
                    owned = true;
                }
                return shared;
            }
            set
            {
                shared = value;
                owned = true;
            }
        }

        /// <summary>The world box of the mesh, taken as the unit cube under the transform.</summary>
        public Bounds bounds
        {
            get { return Physics.WorldBox(transform, Vector3.zero, Vector3.one); }
        }

        internal override void OnCloned()
        {
            owned = false;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public static class RenderSettings
    {
        public static Color fogColor;

        static RenderSettings()
        {
            EngineLoop.Resetting += Reset;
            Reset();
        }

        static void Reset()
        {
            fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
        }
    }
}
