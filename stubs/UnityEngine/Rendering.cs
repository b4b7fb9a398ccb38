// Stand-in for Unity's rendering components (engine not available here): rendering is data.
// Renderers have unit-cube bounds under their transform; Shader.Find gives one Shader a name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] sharedMaterials = new Material[0];
        public int lightmapIndex = -1;
        public bool isPartOfStaticBatch { get; internal set; }

        public Bounds bounds
        {
            get
            {
                var result = new Bounds(transform.TransformPoint(new Vector3(-0.5f, -0.5f, -0.5f)), Vector3.zero);
                for (int i = 1; i < 8; i++)
                    result.Encapsulate(transform.TransformPoint(new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f)));
                return result;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        /// <summary>
        /// Any name yields a shader here, made on first request and then reused; Unity returns null
        /// for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            Shader shader;
            if (!shaders.TryGetValue(name, out shader)) shaders[name] = shader = new Shader { name = name };
            return shader;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public Shader shader;
        public Color color = Color.white;
        public int renderQueue = 2000;

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            shader = source.shader;
            color = source.color;
            renderQueue = source.renderQueue;
            name = source.name;
            floats = new Dictionary<string, float>(source.floats);
        }

        /// <summary>
        /// _Color always counts as present here, and other names only once SetFloat has set them;
        /// Unity answers from the shader's declared properties.
        /// </summary>
        public bool HasProperty(string propertyName) { return propertyName == "_Color" || floats.ContainsKey(propertyName); }
        public float GetFloat(string propertyName) { float v; return floats.TryGetValue(propertyName, out v) ? v : 0; }
        public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
    }

    public class Light : Behaviour
    {
        public float shadowBias = 0.05f;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public struct AnimatorStateInfo
    {
        public int fullPathHash;
        public float normalizedTime;
    }

    /// <summary>Plays one state at a time, each state one second long.</summary>
    public class Animator : Behaviour
    {
        AnimatorStateInfo state;
        bool stopped;

        /// <summary>
        /// layerIndex is ignored, so every layer reports the same single state; in Unity each layer
        /// keeps its own.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return state; }

        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            state = new AnimatorStateInfo { fullPathHash = stateNameHash, normalizedTime = normalizedTime };
            stopped = false;
        }

        public void Update(float deltaTime) { state.normalizedTime += deltaTime; }

        public void StopPlayback() { stopped = true; }

        void Update() { if (!stopped) Update(Time.deltaTime); }
    }

    /// <summary>A camera looking along its forward: orthographic (orthographicSize) or perspective
    /// (fieldOfView), with Screen's pixels.</summary>
    public class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;

        public static Camera main
        {
            get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera"); }
        }

        float HalfHeight(float distance)
        {
            return orthographic ? orthographicSize : distance * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float half = HalfHeight(position.z), aspect = (float)Screen.width / Screen.height;
            var local = new Vector3((position.x / Screen.width * 2 - 1) * half * aspect, (position.y / Screen.height * 2 - 1) * half, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float half = HalfHeight(local.z), aspect = (float)Screen.width / Screen.height;
            return new Vector3((local.x / (half * aspect) + 1) / 2 * Screen.width, (local.y / half + 1) / 2 * Screen.height, local.z);
        }
    }

    public static class StaticBatchingUtility
    {
        /// <summary>
        /// Only flags each renderer under the root as batched; unlike Unity, no meshes are
        /// combined.
        /// </summary>
        public static void Combine(GameObject staticBatchRoot)
        {
            foreach (var renderer in staticBatchRoot.GetComponentsInChildren<Renderer>()) renderer.isPartOfStaticBatch = true;
        }
    }

    public static class Gizmos
    {
        public static Color color;
        public static void DrawRay(Vector3 from, Vector3 direction) { }
    }
}
