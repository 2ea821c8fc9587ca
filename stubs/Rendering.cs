// Stand-in for the engine's renderers, materials, lights and cameras. Nothing is drawn: they keep
// the values the scripts set and compute bounds and camera rays from the transforms.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        /// <summary>Any name gives a shader with a _Color property.</summary>
        public static Shader Find(string name)
        {
            // Unity returns null for a shader name it cannot find; this stub never does, so a
            // misspelt name still gives a usable shader with _Color set to white.
            return new Shader { name = name };
        }
    }

    /// <summary>Keeps its colours by property name; color is _Color.</summary>
    public class Material : Object
    {
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Material(Shader shader)
        {
            name = shader.name;
            colors["_Color"] = Color.white;
        }

        public Material(Material source)
        {
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public bool HasProperty(string propertyName) => colors.ContainsKey(propertyName);
        public Color GetColor(string propertyName) => colors.TryGetValue(propertyName, out Color value) ? value : Color.clear;
        public void SetColor(string propertyName, Color value) => colors[propertyName] = value;
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors.TryGetValue(name, out Color value) ? value : Color.clear;
        public void Clear() => colors.Clear();
    }

    public class Renderer : Component
    {
        private Material shared;
        private bool instanced;
        private readonly Dictionary<string, Color> block = new Dictionary<string, Color>();

        public bool enabled = true;

        public Material sharedMaterial
        {
            get { return shared; }
            set
            {
                shared = value;
                instanced = false;
            }
        }

        /// <summary>The first read makes this renderer its own copy of the shared material.</summary>
        public Material material
        {
            get
            {
                if (!instanced && shared is not null)
                {
                    shared = new Material(shared);
                    instanced = true;
                }
                return shared;
            }
            set
            {
                shared = value;
                instanced = true;
            }
        }

        /// <summary>A unit cube scaled by the object's localScale, centred on its position.</summary>
        public Bounds bounds => new Bounds(transform.position, transform.localScale);

        public void GetPropertyBlock(MaterialPropertyBlock properties)
        {
            properties.colors.Clear();
            foreach (KeyValuePair<string, Color> pair in block)
            {
                properties.colors[pair.Key] = pair.Value;
            }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            block.Clear();
            foreach (KeyValuePair<string, Color> pair in properties.colors)
            {
                block[pair.Key] = pair.Value;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
    }

    public class Camera : Behaviour
    {
        public Rect rect = new Rect(0, 0, 1, 1);
        public float fieldOfView = 60f;

        /// <summary>The first enabled camera tagged MainCamera on an active object.</summary>
        public static Camera main
        {
            get
            {
                foreach (Behaviour behaviour in Runtime.behaviours)
                {
                    if (behaviour is Camera camera && camera.enabled && camera.CompareTag("MainCamera") && camera.gameObject.activeInHierarchy && camera.gameObject.InScene)
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        /// <summary>From the camera's position, through the screen point, along its facing.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            // The full Screen size is used and rect is ignored, unlike Unity, which maps the point
            // through the camera's pixel rect and aspect, so a camera with a partial rect aims
            // differently here.
            float halfHeight = (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float halfWidth = halfHeight * Screen.width / Screen.height;
            float nx = position.x / Screen.width * 2f - 1f;
            float ny = position.y / Screen.height * 2f - 1f;
            Quaternion facing = transform.rotation;
            Vector3 direction = facing * Vector3.forward + facing * Vector3.right * (nx * halfWidth) + facing * Vector3.up * (ny * halfHeight);
            return new Ray(transform.position, direction);
        }
    }
}
