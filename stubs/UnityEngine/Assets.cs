// Stand-in for the Unity engine's assets and scene components (UnityEngine): text assets, sprites,
// materials, renderers, colliders, the camera with its ray math, Physics against collider boxes,
// animators, audio and particles that hold their state. Nothing is drawn or played.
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
        public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(content); } }
    }

    public class Texture : Object
    {
        public int width, height;
        public FilterMode filterMode;
        public TextureWrapMode wrapMode;
    }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum TextureFormat { ARGB32, RGBA32, RGB24 }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
        public bool LoadImage(byte[] data) { return data != null && data.Length > 0; }
        public void Apply() { }
        public byte[] EncodeToPNG() { return new byte[0]; }
        public byte[] EncodeToJPG() { return new byte[0]; }
        public void ReadPixels(Rect source, int destX, int destY) { }
        public Color GetPixel(int x, int y) { return Color.white; }
        public void SetPixel(int x, int y, Color c) { }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, rect = rect }; }
    }

    public class Shader : Object
    {
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Shader shader;
        public Texture mainTexture;
        public Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { color = source.color; shader = source.shader; mainTexture = source.mainTexture; }
        public void SetColor(string property, Color c) { color = c; }
        public Color GetColor(string property) { return color; }
        public void SetTexture(string property, Texture t) { mainTexture = t; }
        public bool HasProperty(string property) { return true; }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public Vector2[] uv = new Vector2[0];
    }

    public class Renderer : Component
    {
        [NonSerialized] private Material instance;
        public Material sharedMaterial;
        public bool enabled = true;
        public Material material
        {
            get { if (instance == null) instance = sharedMaterial != null ? new Material(sharedMaterial) : new Material(); return instance; }
            set { instance = value; }
        }
        public Material[] materials { get { return new[] { material }; } set { if (value.Length > 0) material = value[0]; } }
        public Material[] sharedMaterials { get { return new[] { sharedMaterial }; } set { if (value.Length > 0) sharedMaterial = value[0]; } }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { public Mesh sharedMesh; }
    public class SpriteRenderer : Renderer { public Sprite sprite; public Color color = Color.white; }
    public class MeshFilter : Component { public Mesh mesh; public Mesh sharedMesh; }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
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
    public class SphereCollider : Collider { public float radius = 0.5f; public Vector3 center; }
    public class CapsuleCollider : Collider { public float radius = 0.5f; public float height = 2f; }
    public class MeshCollider : Collider { public Mesh sharedMesh; }

    public class Rigidbody : Component { public bool isKinematic; public bool useGravity = true; public Vector3 velocity; }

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
        public Plane(Vector3 inNormal, float d) { normal = inNormal.normalized; distance = d; }
        public bool Raycast(Ray ray, out float enter)
        {
            float vdot = Vector3.Dot(ray.direction, normal);
            float ndot = -Vector3.Dot(ray.origin, normal) - distance;
            if (Math.Abs(vdot) < 1e-6f) { enter = 0f; return false; }
            enter = ndot / vdot;
            return enter > 0f;
        }
        public float GetDistanceToPoint(Vector3 p) { return Vector3.Dot(normal, p) + distance; }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hit) { return Raycast(ray, out hit, float.PositiveInfinity); }
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) { return Raycast(ray, out hit, maxDistance, -1); }
        /// <summary>Hits the nearest enabled collider, each taken as a box around its object.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
        {
            hit = new RaycastHit { distance = float.PositiveInfinity };
            foreach (Collider c in Engine.AllComponents().OfType<Collider>())
            {
                if (!c.enabled || !c.gameObject.activeInHierarchy || ((1 << c.gameObject.layer) & layerMask) == 0) continue;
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
                if (dist <= maxDistance && dist < hit.distance) hit = new RaycastHit { collider = c, distance = dist, point = ray.GetPoint(dist) };
            }
            return hit.collider != null;
        }
    }

    public struct LayerMask
    {
        public int value;
        public static int GetMask(params string[] names) { return -1; }
        public static int NameToLayer(string name) { return 0; }
        public static implicit operator int(LayerMask m) { return m.value; }
    }

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    /// <summary>A perspective camera: plain projection math on Screen's size, nothing drawn.</summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public Color backgroundColor;
        public CameraClearFlags clearFlags;
        public int cullingMask = -1;
        public float depth;
        public float aspect { get { return (float)Screen.width / Screen.height; } }
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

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
        public Vector3 WorldToViewportPoint(Vector3 w) { return ScreenToViewportPoint(WorldToScreenPoint(w)); }
        public Vector3 ViewportToWorldPoint(Vector3 v) { return ScreenToWorldPoint(new Vector3(v.x * Screen.width, v.y * Screen.height, v.z)); }
    }

    public class Light : Behaviour { public float intensity = 1f; public Color color = Color.white; }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public float speed = 1f;
        /// <summary>The triggers set, in order.</summary>
        public readonly List<string> triggers = new List<string>();
        public void SetTrigger(string name) { triggers.Add(name); }
        public void ResetTrigger(string name) { triggers.Remove(name); }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) { object v; return parameters.TryGetValue(name, out v) && (bool)v; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public float GetFloat(string name) { object v; return parameters.TryGetValue(name, out v) ? (float)v : 0f; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public int GetInteger(string name) { object v; return parameters.TryGetValue(name, out v) ? (int)v : 0; }
        public void Play(string state) { triggers.Add(state); }
        public void Play(string state, int layer, float normalizedTime) { Play(state); }
    }

    public class Animation : Behaviour { public bool Play() { return true; } public bool Play(string name) { return true; } public bool isPlaying; }

    public class AudioClip : Object
    {
        public float length;
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) { return new AudioClip { name = name, length = (float)lengthSamples / frequency }; }
    }

    /// <summary>Holds what it plays; isPlaying stays true until Stop (no sound here).</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        public bool isPlaying { get; private set; }
        public float time;
        /// <summary>The clips played as one-shots, in order.</summary>
        public readonly List<AudioClip> oneShots = new List<AudioClip>();
        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
        public void UnPause() { isPlaying = clip != null; }
        public void PlayOneShot(AudioClip c) { oneShots.Add(c); }
        public void PlayOneShot(AudioClip c, float volumeScale) { oneShots.Add(c); }
    }
    public class AudioListener : Behaviour { public static float volume = 1f; public static bool pause; }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public bool isStopped { get { return !isPlaying; } }
        public bool IsAlive() { return isPlaying; }
        public bool IsAlive(bool withChildren) { return isPlaying; }
        public void Play() { isPlaying = true; }
        public void Play(bool withChildren) { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Stop(bool withChildren) { isPlaying = false; }
        public void Clear() { }
        public void Emit(int count) { }
        public MainModule main { get { return new MainModule(); } }
        public struct MainModule { public float duration { get { return 1f; } } public bool loop { get { return false; } set { } } }
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera;
        public int sortingOrder;
        public float scaleFactor = 1f;
        public bool overrideSorting;
        public string sortingLayerName;
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    /// <summary>Asset bundles: a bundle file here is a folder-like JSON map of asset name to text.</summary>
    public class AssetBundle : Object
    {
        internal readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        /// <summary>Bundles the start has registered under their file path.</summary>
        private static readonly Dictionary<string, AssetBundle> registered = new Dictionary<string, AssetBundle>();
        public static void Register(string path, AssetBundle bundle) { registered[path] = bundle; }
        public void Add(string assetName, Object asset) { assets[assetName] = asset; }

        public static AssetBundle LoadFromFile(string path)
        {
            AssetBundle b;
            if (registered.TryGetValue(path, out b)) return b;
            if (!File.Exists(path)) return null;
            b = new AssetBundle { name = Path.GetFileName(path) };
            foreach (KeyValuePair<string, string> e in Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)))
                b.assets[e.Key] = new TextAsset(e.Value) { name = e.Key };
            return b;
        }
        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            AssetBundleCreateRequest r = new AssetBundleCreateRequest { assetBundle = LoadFromFile(path) };
            r.Finish();
            return r;
        }
        public T LoadAsset<T>(string assetName) where T : Object { return LoadAsset(assetName) as T; }
        public Object LoadAsset(string assetName) { Object o; return assets.TryGetValue(assetName, out o) ? o : null; }
        public Object LoadAsset(string assetName, Type type) { Object o = LoadAsset(assetName); return type.IsInstanceOfType(o) ? o : null; }
        public AssetBundleRequest LoadAssetAsync<T>(string assetName) where T : Object
        {
            AssetBundleRequest r = new AssetBundleRequest { asset = LoadAsset<T>(assetName) };
            r.Finish();
            return r;
        }
        public T[] LoadAssetWithSubAssets<T>(string assetName) where T : Object { T a = LoadAsset<T>(assetName); return a != null ? new[] { a } : new T[0]; }
        public string[] GetAllAssetNames() { return assets.Keys.ToArray(); }
        public bool Contains(string assetName) { return assets.ContainsKey(assetName); }
        public void Unload(bool unloadAllLoadedObjects) { destroyed = true; }
        public static void UnloadAllAssetBundles(bool unloadAllObjects) { }
    }
    public class AssetBundleCreateRequest : AsyncOperation { public AssetBundle assetBundle; }
    public class AssetBundleRequest : AsyncOperation { public Object asset; }
    public class ResourceRequest : AsyncOperation { public Object asset; }
}
