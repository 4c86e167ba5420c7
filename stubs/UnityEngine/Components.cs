// Stand-in for the Unity engine (renderers, colliders, lights, cameras, audio and other built-in components): not Unity's code, only the members this project calls. No renderer, physics or audio device: plain state.
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] m_Materials = new Material[0];
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get => m_Materials.FirstOrDefault(); set => m_Materials = new[] { value }; }
        /// <summary>
        /// Returns the shared material itself, so edits reach every renderer using it; Unity's
        /// material getter gives this renderer its own copy first.
        /// </summary>
        public Material material { get => sharedMaterial; set => sharedMaterial = value; }
        public Material[] sharedMaterials { get => m_Materials.ToArray(); set => m_Materials = value.ToArray(); }
        public Material[] materials { get => sharedMaterials; set => sharedMaterials = value; }
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        /// <summary>
        /// Centred on the transform with the mesh's local size, ignoring scale and rotation, unlike
        /// Unity's world-space bounds.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, (GetComponent<MeshFilter>()?.sharedMesh?.bounds.size ?? Vector3.zero));
    }

    public class MeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
    }

    public static class SortingLayer
    {
        /// <summary>
        /// Uses the string hash, which .NET randomizes per process, instead of Unity's fixed layer
        /// IDs.
        /// </summary>
        public static int NameToID(string name) => name.GetHashCode();
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Bounds bounds => new Bounds(transform.position, Vector3.zero);
        /// <summary>
        /// Returns the collider's position whatever point is given; Unity returns the nearest point
        /// on the collider.
        /// </summary>
        public Vector3 ClosestPoint(Vector3 position) => transform.position;
    }
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public bool convex { get; set; }
    }
    public class Collider2D : Behaviour { }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public Transform transform => collider?.transform;
    }
    public class Collision2D { }
    public class ControllerColliderHit { }

    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic }
    public enum RigidbodyConstraints { None }
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }

    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public CollisionDetectionMode collisionDetectionMode { get; set; }
        public RigidbodyConstraints constraints { get; set; }
        public RigidbodyInterpolation interpolation { get; set; }
        public bool detectCollisions { get; set; } = true;
        public Vector3 linearVelocity { get; set; }
        public Vector3 angularVelocity { get; set; }
    }

    public enum LightType { Spot, Directional, Point }
    public enum LightShadows { None, Hard, Soft }

    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public float spotAngle { get; set; } = 30f;
        public float innerSpotAngle { get; set; } = 21.8f;
        public LightShadows shadows { get; set; }
    }

    public class ReflectionProbe : Behaviour
    {
        public ReflectionProbeMode mode { get; set; }
        public ReflectionProbeRefreshMode refreshMode { get; set; }
        public Vector3 size { get; set; } = new Vector3(10, 10, 10);
        public int resolution { get; set; } = 128;
        public int cullingMask { get; set; } = -1;
        public bool boxProjection { get; set; }
        public int RenderProbe() => 0;
    }

    public class Camera : Behaviour
    {
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));
    }

    // Plain state; no audio device.
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool isPlaying { get; private set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public float time { get; set; }
        public float spatialBlend { get; set; }
        public float minDistance { get; set; } = 1f;
        public float dopplerLevel { get; set; } = 1f;
        /// <summary>
        /// Only flips isPlaying and time never advances, while Unity clears isPlaying once a
        /// non-looping clip ends.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() { isPlaying = false; time = 0; }
        public void Pause() => isPlaying = false;
        public void UnPause() => isPlaying = true;
    }

    public class Animator : Behaviour
    {
        public Avatar avatar { get; set; }
        readonly System.Collections.Generic.Dictionary<string, object> m_Parameters = new System.Collections.Generic.Dictionary<string, object>();
        public void SetTrigger(string name) => m_Parameters[name] = true;
        public void SetBool(string name, bool value) => m_Parameters[name] = value;
        public void SetInteger(string name, int value) => m_Parameters[name] = value;
        public void SetFloat(string name, float value) => m_Parameters[name] = value;
    }
}
