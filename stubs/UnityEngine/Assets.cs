// Stand-in for the Unity engine's assets and scene components (UnityEngine): text assets, sprites,
// materials, renderers, colliders, the camera with its ray math, Physics against collider boxes,
// animators and audio that hold their state, particles. Nothing is drawn or played.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly string content;
        public TextAsset() : this("") { }
        public TextAsset(string text) { content = text; }
        public string text { get { return content; } }
    }

    public class Texture : Object { }
    public enum TextureFormat { RGB24 }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
        public void Apply() { }
        /// <summary>
        /// Both encoders return an empty array here, where Unity returns the encoded image bytes.
        /// </summary>
        public byte[] EncodeToPNG() { return new byte[0]; }
        public byte[] EncodeToJPG() { return new byte[0]; }
        /// <summary>
        /// Reads nothing here.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
    }

    public class Sprite : Object { }

    public class Material : Object
    {
        public Color color = Color.white;
        public Material() { }
        /// <summary>
        /// Only the colour is copied here; Unity's copy also takes the shader and all other
        /// properties.
        /// </summary>
        public Material(Material source) { color = source.color; }
    }

    public class Mesh : Object { }

    public class Renderer : Component
    {
        [NonSerialized] private Material instance;
        public Material sharedMaterial;
        public bool enabled = true;
        public Material material
        {
            // After the first read, Unity also returns the copy from sharedMaterial; here
            // sharedMaterial keeps the original.
            get { if (instance == null) instance = sharedMaterial != null ? new Material(sharedMaterial) : new Material(); return instance; }
            set { instance = value; }
        }
    }
    public class MeshRenderer : Renderer { }

    public class Collider : Component
    {
        public bool enabled = true;
        internal virtual Vector3 Size { get { return Vector3.one; } }
        internal virtual Vector3 Center { get { return Vector3.zero; } }
    }
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Vector3 Size { get { return size; } }
        internal override Vector3 Center { get { return center; } }
    }

    public struct Ray
    {
        public Vector3 origin;
        private Vector3 dir;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; dir = direction.normalized; }
        public Vector3 direction { get { return dir; } set { dir = value.normalized; } }
        public Vector3 GetPoint(float distance) { return origin + dir * distance; }
    }

    public struct Plane
    {
        public Vector3 normal;
        public float distance;
        public Plane(Vector3 inNormal, Vector3 inPoint) { normal = inNormal.normalized; distance = -Vector3.Dot(normal, inPoint); }
        public bool Raycast(Ray ray, out float enter)
        {
            float vdot = Vector3.Dot(ray.direction, normal);
            float ndot = -Vector3.Dot(ray.origin, normal) - distance;
            if (Math.Abs(vdot) < 1e-6f) { enter = 0f; return false; }
            enter = ndot / vdot;
            return enter > 0f;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hit) { return Raycast(ray, out hit, float.PositiveInfinity); }
        /// <summary>
        /// The default mask -1 also hits the Ignore Raycast layer, which Unity's default skips.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) { return Raycast(ray, out hit, maxDistance, -1); }
        /// <summary>Hits the nearest enabled collider, each taken as a box around its object.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
        {
            hit = new RaycastHit { distance = float.PositiveInfinity };
            foreach (Collider c in Engine.AllComponents().OfType<Collider>())
            {
                if (!c.enabled || !c.gameObject.activeInHierarchy || ((1 << c.gameObject.layer) & layerMask) == 0) continue;
                // Each collider is tested as a box of its Size here, and a base Collider as a unit
                // cube, unlike Unity, which tests real shapes; hits carry no point or normal.
                Vector3 half = Vector3.Scale(c.transform.lossyScale, c.Size) * 0.5f;
                Vector3 o = Quaternion.Inverse(c.transform.rotation) * (ray.origin - c.transform.TransformPoint(c.Center));
                Vector3 d = Quaternion.Inverse(c.transform.rotation) * ray.direction;
                float near = float.NegativeInfinity, far = float.PositiveInfinity;
                bool miss = false;
                for (int i = 0; i < 3 && !miss; i++)
                {
                    float h = Math.Abs(half[i]);
                    if (Math.Abs(d[i]) < 1e-8f) { if (Math.Abs(o[i]) > h) miss = true; continue; }
                    float t1 = (-h - o[i]) / d[i], t2 = (h - o[i]) / d[i];
                    near = Math.Max(near, Math.Min(t1, t2)); far = Math.Min(far, Math.Max(t1, t2));
                }
                if (miss || near > far || far < 0f) continue;
                float dist = Math.Max(near, 0f);
                if (dist <= maxDistance && dist < hit.distance) hit = new RaycastHit { collider = c, distance = dist };
            }
            return hit.collider != null;
        }
    }

    /// <summary>A perspective camera: plain projection math on Screen's size, nothing drawn.</summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;
        /// <summary>
        /// Always the screen's ratio and read-only here; Unity's aspect can be set.
        /// </summary>
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        public static Camera main
        {
            get
            {
                GameObject go = GameObject.FindWithTag("MainCamera");
                return go != null ? go.GetComponent<Camera>() : null;
            }
        }

        private float TanHalf { get { return (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2); } }

        public Ray ScreenPointToRay(Vector3 p)
        {
            float nx = p.x / Screen.width * 2f - 1f, ny = p.y / Screen.height * 2f - 1f;
            if (orthographic)
                return new Ray(transform.TransformPoint(new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, 0f)), transform.forward);
            Vector3 local = new Vector3(nx * TanHalf * aspect, ny * TanHalf, 1f);
            return new Ray(transform.position, transform.rotation * local);
        }

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (world - transform.position);
            float z = local.z;
            float nx = orthographic ? local.x / (orthographicSize * aspect) : local.x / (z * TanHalf * aspect);
            float ny = orthographic ? local.y / orthographicSize : local.y / (z * TanHalf);
            return new Vector3((nx + 1f) / 2f * Screen.width, (ny + 1f) / 2f * Screen.height, z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 p) { return ScreenPointToRay(p).GetPoint(p.z); }
        public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z); }
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        /// <summary>
        /// Triggers are ignored here, unlike Unity.
        /// </summary>
        public void SetTrigger(string name) { }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) { object v; return parameters.TryGetValue(name, out v) && (bool)v; }
    }

    public class AudioClip : Object { }

    /// <summary>Holds what it plays; isPlaying stays true until Stop (no sound here).</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
        public void UnPause() { isPlaying = clip != null; }
        public void PlayOneShot(AudioClip c) { }
    }

    /// <summary>Never plays here: nothing is drawn.</summary>
    public class ParticleSystem : Component
    {
        /// <summary>
        /// Always false here, where Unity returns true while particles remain.
        /// </summary>
        public bool IsAlive(bool withChildren) { return false; }
    }

    public enum RenderMode { ScreenSpaceOverlay }

    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public int sortingOrder;
    }

    public class CanvasGroup : Component
    {
        public bool interactable = true;
    }

    /// <summary>Asset bundles: a bundle file here is a folder-like JSON map of asset name to text.</summary>
    public class AssetBundle : Object
    {
        internal readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path)) return null;
            AssetBundle b = new AssetBundle { name = Path.GetFileName(path) };
            foreach (KeyValuePair<string, string> e in Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)))
                b.assets[e.Key] = new TextAsset(e.Value) { name = e.Key };
            return b;
        }
        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            AssetBundleCreateRequest r = new AssetBundleCreateRequest { assetBundle = LoadFromFile(path) };
            // The request is already done on return; Unity's finishes on a later frame.
            r.Finish();
            return r;
        }
        public T LoadAsset<T>(string assetName) where T : Object { return LoadAsset(assetName) as T; }
        public Object LoadAsset(string assetName) { Object o; return assets.TryGetValue(assetName, out o) ? o : null; }
        public T[] LoadAssetWithSubAssets<T>(string assetName) where T : Object { T a = LoadAsset<T>(assetName); return a != null ? new[] { a } : new T[0]; }
        /// <summary>
        /// Only marks the bundle destroyed; unlike Unity, true does not unload the assets loaded
        /// from it.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { destroyed = true; }
    }
    public class AssetBundleCreateRequest : AsyncOperation { public AssetBundle assetBundle; }
}
