// Stand-in for the Unity engine's built-in components and assets that the scripts use. No
// rendering, physics simulation, animation clips or sound output: each keeps the state the scripts
// set and read, and the host raises the events (collisions, visibility, animation calls).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component
    {
        Transform mParent;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get { return mParent; } set { SetParent(value, true); } }

        public Transform root { get { return mParent == null ? this : mParent.root; } }

        public Vector3 lossyScale { get { return mParent == null ? localScale : Vector3.Scale(mParent.lossyScale, localScale); } }

        public Vector3 position
        {
            get { return mParent == null ? localPosition : mParent.position + mParent.rotation * Vector3.Scale(mParent.lossyScale, localPosition); }
            set
            {
                if (mParent == null) { localPosition = value; return; }
                Vector3 s = mParent.lossyScale, p = Quaternion.Inverse(mParent.rotation) * (value - mParent.position);
                localPosition = new Vector3(Div(p.x, s.x), Div(p.y, s.y), Div(p.z, s.z));
            }
        }

        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

        public Quaternion rotation
        {
            get { return mParent == null ? localRotation : mParent.rotation * localRotation; }
            set { localRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
        }

        public Vector3 forward { get { return rotation * new Vector3(0, 0, 1); } }

        public Vector3 localEulerAngles
        {
            get { return localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            Attach(p);
            if (!worldPositionStays) return;
            position = pos;
            rotation = rot;
            Vector3 ps = p == null ? Vector3.one : p.lossyScale;
            localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
        }

        internal void Attach(Transform p)
        {
            if (mParent != null) mParent.children.Remove(this);
            mParent = p;
            if (p != null) p.children.Add(this);
        }

        internal void CopyLocal(Transform t)
        {
            localPosition = t.localPosition;
            localRotation = t.localRotation;
            localScale = t.localScale;
            if (this is RectTransform r && t is RectTransform s) r.sizeDelta = s.sizeDelta;
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) { return children[index]; }

        /// <summary>
        /// Only direct children are searched and the name must match whole, unlike Unity's
        /// FindChild, which also takes a slash-separated path to a deeper descendant.
        /// </summary>
        public Transform FindChild(string name) { return children.FirstOrDefault(c => c.name == name); }

        public void Rotate(Vector3 eulers) { localRotation = localRotation * Quaternion.Euler(eulers); }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool useGravity = true;
        public bool isKinematic;
        public float mass = 1;
        /// <summary>What AddForce has added, since there is no simulation to spend it.</summary>
        public Vector3 force;

        /// <summary>A kinematic body takes no force.</summary>
        public void AddForce(Vector3 f) { if (!isKinematic) force += f; }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
    }

    public class BoxCollider : Collider { }

    public class Collision
    {
        public readonly GameObject gameObject;
        public Collision(GameObject other) { gameObject = other; }
        public Transform transform { get { return gameObject.transform; } }
        /// <summary>
        /// Unity gives the collider that was actually hit; here it is the first Collider found on
        /// the other object.
        /// </summary>
        public Collider collider { get { return gameObject.GetComponent<Collider>(); } }
        public Rigidbody rigidbody { get { return gameObject.GetComponent<Rigidbody>(); } }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 normal;
    }

    [Serializable]
    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask m) { return m.value; }
    }

    public static class Physics
    {
        /// <summary>No physics world here: the ray finds nothing.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask)
        {
            hit = default(RaycastHit);
            return false;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
        /// <summary>Whether a camera has it in view: set by the host; the engine renders it at the end of a frame.</summary>
        public bool inView = true;
        /// <summary>False until its first render; the engine sends OnBecameVisible and OnBecameInvisible as it changes.</summary>
        public bool isVisible { get; internal set; }
        public int sortingOrder;
        public string sortingLayerName = "Default";
    }

    public class MeshRenderer : Renderer { }

    public class ParticleSystemRenderer : Renderer { }

    public class Material : Object
    {
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

        public Material(string name) { this.name = name; }

        public void SetTextureOffset(string propertyName, Vector2 offset) { offsets[propertyName] = offset; }

        public Vector2 GetTextureOffset(string propertyName)
        {
            return offsets.TryGetValue(propertyName, out Vector2 v) ? v : new Vector2(0, 0);
        }
    }

    public class Sprite : Object { public Sprite(string name) { this.name = name; } }

    public class AudioClip : Object { public AudioClip(string name) { this.name = name; } }

    public class RuntimeAnimatorController : Object { public RuntimeAnimatorController(string name) { this.name = name; } }

    public class Texture : Object { }

    public class RenderTexture : Texture { }

    /// <summary>A movie that never shows a frame: it plays until stopped.</summary>
    public class MovieTexture : Texture
    {
        public float duration;
        public bool isPlaying { get; private set; }

        public MovieTexture(string name, float duration) { this.name = name; this.duration = duration; }

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public struct AnimatorStateInfo
    {
        public int nameHash;
    }

    /// <summary>Parameters and triggers without clips; the animation events come from the host.</summary>
    public class Animator : Behaviour
    {
        Dictionary<string, float> floats = new Dictionary<string, float>();
        Dictionary<string, int> ints = new Dictionary<string, int>();
        /// <summary>Every trigger set, in order.</summary>
        public List<string> triggers = new List<string>();
        public float speed = 1;
        public bool applyRootMotion;
        public RuntimeAnimatorController runtimeAnimatorController;

        internal override void OnCloned()
        {
            floats = new Dictionary<string, float>(floats);
            ints = new Dictionary<string, int>(ints);
            triggers = new List<string>(triggers);
        }

        public float GetFloat(string name) { return floats.TryGetValue(name, out float v) ? v : 0; }
        public void SetFloat(string name, float value) { floats[name] = value; }
        public int GetInteger(string name) { return ints.TryGetValue(name, out int v) ? v : 0; }
        public void SetInteger(string name, int value) { ints[name] = value; }
        /// <summary>
        /// Triggers pile up in the list and are never consumed, whereas Unity resets a trigger once
        /// a transition uses it.
        /// </summary>
        public void SetTrigger(string name) { triggers.Add(name); }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            // The hash here is the .NET hash of the controller's name, and the layer index is
            // ignored. In Unity, nameHash identifies the current state on that layer.
            return new AnimatorStateInfo { nameHash = runtimeAnimatorController ? runtimeAnimatorController.name.GetHashCode() : 0 };
        }
    }

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        public float depth;
        public float fieldOfView = 60;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public RenderTexture targetTexture;
        public float[] layerCullDistances = new float[32];

        internal override void OnCloned() { layerCullDistances = (float[])layerCullDistances.Clone(); }

        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                return Engine.LiveComponents().OfType<Camera>()
                    .FirstOrDefault(c => c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera");
            }
        }
    }

    public static class AudioListener
    {
        public static float volume = 1;
    }

    /// <summary>Keeps what it was told to play; no sound is made. A disabled source plays nothing.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public float pitch = 1;
        public bool playOnAwake;
        public bool isPlaying { get; private set; }
        /// <summary>The clips PlayOneShot has played, in order.</summary>
        public List<AudioClip> oneShots = new List<AudioClip>();

        internal override void OnCloned() { oneShots = new List<AudioClip>(oneShots); }

        bool CanPlay { get { return enabled && gameObject.activeInHierarchy; } }

        internal override void OnBecameEnabled() { if (playOnAwake) Play(); }

        /// <summary>
        /// With no clip length here, only Stop or Pause ends playing, whereas Unity's isPlaying
        /// turns false once the clip has finished.
        /// </summary>
        public void Play() { if (CanPlay) isPlaying = true; }
        public void Stop() { isPlaying = false; }
        /// <summary>
        /// Pause is the same as Stop here; in Unity a paused source keeps its place, and UnPause
        /// resumes from it.
        /// </summary>
        public void Pause() { isPlaying = false; }
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1); }
        /// <summary>
        /// The volumeScale is ignored here; the clip is only recorded.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale) { if (CanPlay) oneShots.Add(clip); }
    }

    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position;
            public Vector3 velocity;
        }

        List<Particle> particles = new List<Particle>();
        public bool playOnAwake;
        public bool isPlaying { get; private set; }
        const int Burst = 5;

        internal override void OnAdded()
        {
            if (!GetComponent<Renderer>()) gameObject.AddComponent<ParticleSystemRenderer>();
        }

        internal override void OnCloned() { particles = new List<Particle>(particles); }

        internal override void OnBecameEnabled() { if (playOnAwake) Play(); }

        public int particleCount { get { return particles.Count; } }

        public void Play()
        {
            isPlaying = true;
            // Each Play call adds five particles at once, even on a system already playing,
            // whereas Unity emits over time as its emission settings say.
            for (int i = 0; i < Burst; i++)
                particles.Add(new Particle { position = transform.position, velocity = new Vector3(Random.Range(-1f, 1f), 1, Random.Range(-1f, 1f)) });
        }

        public int GetParticles(Particle[] array)
        {
            int n = Math.Min(array.Length, particles.Count);
            particles.CopyTo(0, array, 0, n);
            return n;
        }

        public void SetParticles(Particle[] array, int size) { particles = array.Take(size).ToList(); }

        internal override void Tick()
        {
            // Particles never expire here, unlike Unity's, which are removed when their lifetime
            // runs out.
            for (int i = 0; i < particles.Count; i++)
            {
                Particle p = particles[i];
                p.position += p.velocity * Time.deltaTime;
                particles[i] = p;
            }
        }
    }

    /// <summary>No navigation mesh: the agent walks straight toward its destination.</summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public Vector3 destination;
        bool hasPath;

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            hasPath = true;
            // This always succeeds, whereas Unity returns false when the destination cannot be
            // requested.
            return true;
        }

        internal override void Tick()
        {
            if (!hasPath) return;
            Vector3 to = destination - transform.position;
            float step = speed * Time.deltaTime;
            transform.position = to.magnitude <= step ? destination : transform.position + Vector3.Normalize(to) * step;
        }
    }

    public class GUIText : Behaviour
    {
        public string text;
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
    }
}
