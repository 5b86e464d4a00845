// Stand-in for the Unity engine (UnityEngine and UnityEngine.UI), which cannot be had here: a plain
// replacement with only the members that the game's scripts call, so that they run. Nothing is
// drawn; Engine.PlayFrame is the host's call that plays one frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;
        public static readonly Vector3 forward = new Vector3(0f, 0f, 1f);

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public static readonly Quaternion identity = new Quaternion(0f, 0f, 0f, 1f);

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        // The engine turns about Z first, then X, then Y.
        public static Quaternion Euler(Vector3 euler) =>
            Turn(0f, 1f, 0f, euler.y) * Turn(1f, 0f, 0f, euler.x) * Turn(0f, 0f, 1f, euler.z);

        static Quaternion Turn(float x, float y, float z, float degrees)
        {
            float half = degrees * Mathf.Deg2Rad / 2f, sin = MathF.Sin(half);
            return new Quaternion(x * sin, y * sin, z * sin, MathF.Cos(half));
        }

        public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Quaternion r = q * new Quaternion(v.x, v.y, v.z, 0f) * Inverse(q);
            return new Vector3(r.x, r.y, r.z);
        }
    }

    public static class Mathf
    {
        public const float Rad2Deg = 180f / MathF.PI, Deg2Rad = MathF.PI / 180f;

        public static float Atan2(float y, float x) => MathF.Atan2(y, x);
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) =>
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "[{0:F2}] {1}", Time.time, message));
    }

    public enum Space { World, Self }

    public class HideInInspector : Attribute { }

    public class SpaceAttribute : Attribute
    {
        public SpaceAttribute(float height) { }
    }

    public class Object
    {
        /// <summary>
        /// A component's name here is its own field, null unless set; Unity's Component.name is its
        /// GameObject's name.
        /// </summary>
        public string name;
        internal bool destroyed;

        static bool Alive(Object o) => !(o is null) && !o.destroyed;

        // A destroyed object compares equal to null, as in the engine.
        public static bool operator ==(Object a, Object b) => Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);
        public override bool Equals(object o) => base.Equals(o);
        public override int GetHashCode() => base.GetHashCode();

        // Copies the component's object with its children and components.
        public static T Instantiate<T>(T original) where T : Component
        {
            // The copy keeps the original's name, where Unity appends "(Clone)".
            GameObject copy = original.gameObject.Copy(null);
            return (T)copy.components[original.gameObject.components.IndexOf(original)];
        }

        /// <summary>
        /// Takes effect at once and only for GameObjects, as a component fails the cast; Unity also
        /// destroys components, and only after the current frame's updates.
        /// </summary>
        public static void Destroy(Object obj)
        {
            GameObject gameObject = (GameObject)obj;
            gameObject.transform.parent = null;
            foreach (Transform t in gameObject.transform.Tree())
            {
                t.gameObject.destroyed = true;
                t.gameObject.components.ForEach(c => c.destroyed = true);
                Engine.objects.Remove(t.gameObject);
            }
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public bool activeInHierarchy =>
            activeSelf && !destroyed && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Only sets the flag; Unity also sends OnDisable or OnEnable to the object's scripts.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new() => (T)Add(new T());

        /// <summary>
        /// Awake is sent at once even on an inactive object; Unity waits until the object is first
        /// active.
        /// </summary>
        Component Add(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            (component as Behaviour)?.Send("Awake");
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) =>
            Engine.objects.FirstOrDefault(o => o.tag == tag && o.activeInHierarchy);

        internal GameObject Copy(Transform parent)
        {
            var copy = new GameObject(name) { tag = tag, activeSelf = activeSelf };
            copy.transform.parent = parent;
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localRotation = transform.localRotation;
            copy.transform.localScale = transform.localScale;
            foreach (Component component in components.Skip(1))
                copy.Add(component.Clone());
            foreach (Transform child in transform.children.ToArray())
                child.gameObject.Copy(copy.transform);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public string tag
        {
            get => gameObject.tag;
            set => gameObject.tag = value;
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T[] GetComponentsInChildren<T>(bool includeInactive) =>
            transform.Tree().Where(t => includeInactive || t.gameObject.activeInHierarchy)
                .SelectMany(t => t.gameObject.components.OfType<T>()).ToArray();

        internal Component Clone() => (Component)MemberwiseClone();
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Transform parent
        {
            get => parentTransform;
            // Keeps local position, rotation and scale, so the world pose changes; Unity's parent
            // property keeps the world pose instead.
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public Vector3 position
        {
            get => parent is null ? localPosition : parent.TransformPoint(localPosition);
            set => localPosition = parent is null ? value : parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parent is null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent is null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        Vector3 TransformPoint(Vector3 point)
        {
            point = localPosition + localRotation * Vector3.Scale(localScale, point);
            return parent is null ? point : parent.TransformPoint(point);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            if (!(parent is null))
                point = parent.InverseTransformPoint(point);
            point = Quaternion.Inverse(localRotation) * (point - localPosition);
            return new Vector3(point.x / localScale.x, point.y / localScale.y, point.z / localScale.z);
        }

        // In the object's own axes, in world units.
        public void Translate(Vector3 translation, Space relativeTo) => position += rotation * translation;

        internal IEnumerable<Transform> Tree() => children.SelectMany(c => c.Tree()).Prepend(this);
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        /// <summary>
        /// Turning a script on sends no OnEnable here, unlike Unity.
        /// </summary>
        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled && !value && gameObject.activeInHierarchy)
                    Send("OnDisable");
                isEnabled = value;
            }
        }

        // Calls a message such as Awake or Update when the script has it, as the engine does.
        internal void Send(string message) =>
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                null, Type.EmptyTypes, null)?.Invoke(this, null);
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        internal readonly List<Coroutine> routines = new List<Coroutine>();

        // Runs the routine up to its first yield at once, then on each frame.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(routine);
            routines.Add(coroutine);
            if (!coroutine.Step())
                routines.Remove(coroutine);
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine) => routines.Remove(routine);

        // Stops only routines started by name, and the scripts start none that way.
        public void StopCoroutine(string methodName) { }

        public void StopAllCoroutines() => routines.Clear();
    }

    public class Coroutine
    {
        readonly IEnumerator routine;

        internal Coroutine(IEnumerator routine) { this.routine = routine; }

        // Resumes the routine unless what it yielded still waits; false once it has ended.
        internal bool Step() =>
            routine.Current is CustomYieldInstruction wait && wait.keepWaiting || routine.MoveNext();
    }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public class WaitForSeconds : CustomYieldInstruction
    {
        readonly float until;

        public WaitForSeconds(float seconds) { until = Time.time + seconds; }

        public override bool keepWaiting => Time.time < until;
    }

    public class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }

        public override bool keepWaiting => predicate();
    }

    /// <summary>
    /// The host's part of the engine's loop.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();

        // A new scene: the objects of the last one are gone and the clock starts again.
        public static void Clear()
        {
            objects.Clear();
            Time.time = 0f;
        }

        // Plays one frame: Start, Update (the tracker's callbacks among them), coroutines, LateUpdate.
        public static void PlayFrame(float seconds)
        {
            Time.deltaTime = seconds;
            Time.time += seconds;
            foreach (MonoBehaviour b in Running().Where(b => !b.started))
            {
                b.started = true;
                b.Send("Start");
            }
            foreach (MonoBehaviour b in Running())
                b.Send("Update");
            // Coroutines of a disabled script or inactive object are kept but not stepped, so they
            // resume later; Unity keeps a disabled script's coroutines running and stops a
            // deactivated object's.
            foreach (MonoBehaviour b in Running())
                foreach (Coroutine c in b.routines.ToArray())
                    if (b.enabled && b.routines.Contains(c) && !c.Step())
                        b.routines.Remove(c);
            foreach (MonoBehaviour b in Running())
                b.Send("LateUpdate");
        }

        static MonoBehaviour[] Running() => objects.Where(o => o.activeInHierarchy)
            .SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(b => b.enabled).ToArray();
    }

    public class Camera : Behaviour
    {
        // The last camera made is the main one.
        public Camera() { main = this; }

        /// <summary>
        /// Unity's Camera.main is the first enabled camera tagged MainCamera; here the tag plays no
        /// part.
        /// </summary>
        public static Camera main { get; private set; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    /// <summary>
    /// The controller asset is not in the project: a trigger plays the state of its name for one
    /// second, then the animator is back in Idle.
    /// </summary>
    public class Animator : Behaviour
    {
        static readonly Dictionary<int, string> names = new Dictionary<int, string>();
        string state = "Idle";
        float since;

        /// <summary>
        /// Ids come from .NET string hashing, which can differ between runs, not Unity's fixed
        /// hash.
        /// </summary>
        public static int StringToHash(string name)
        {
            int hash = StringComparer.Ordinal.GetHashCode(name);
            names[hash] = name;
            return hash;
        }

        public void SetTrigger(int id)
        {
            state = names[id];
            since = Time.time;
        }

        // Triggers are taken at once, so none is left to reset.
        public void ResetTrigger(int id) { }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (state != "Idle" && Time.time - since >= 1f)
            {
                state = "Idle";
                since += 1f;
            }
            // normalizedTime here is seconds spent in the state, not Unity's fraction of the clip
            // length; the layer index is ignored.
            return new AnimatorStateInfo(state, Time.time - since);
        }
    }

    public struct AnimatorStateInfo
    {
        readonly string state;
        public readonly float normalizedTime;

        internal AnimatorStateInfo(string state, float normalizedTime)
        {
            this.state = state;
            this.normalizedTime = normalizedTime;
        }

        public bool IsName(string name) => name == state;

        public override string ToString() => state;
    }

    public class AudioClip : Object { }

    /// <summary>
    /// The speaker's stand-in: a clip played is printed.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        /// <summary>
        /// Stays true until Stop, as clips have no length here; in Unity it turns false when a
        /// non-looping clip ends.
        /// </summary>
        public bool isPlaying { get; private set; }

        public void PlayOneShot(AudioClip clip) => Debug.Log("sound: " + clip.name);

        public void Play()
        {
            isPlaying = true;
            Debug.Log("music: " + clip.name);
        }

        public void Stop() => isPlaying = false;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play(bool withChildren = true) => isPlaying = true;

        public void Stop() => isPlaying = false;
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }
}
