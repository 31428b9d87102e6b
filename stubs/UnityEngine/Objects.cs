/*
 * Stand-in for the Unity engine (UnityEngine): scene objects, components and behaviours.
 * Only the members that GameScript, GameManager, the other stand-ins and the example's host
 * call, doing the engine's work for them on .NET; nothing is drawn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        // As in the engine, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b) =>
            ReferenceEquals(a, b) || (a is null || a.destroyed) && (b is null || b.destroyed);
        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>Copies the object with its components and children under parent, keeping its local values.</summary>
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            GameObject copy = original.Copy(parent);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object target) => Engine.pendingDestroy.Add(target);

        public static void DontDestroyOnLoad(Object target) =>
            (target as GameObject ?? ((Component)target).gameObject).keptOnLoad = true;
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        readonly List<Component> components = new List<Component>();
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }
        internal bool keptOnLoad;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            all.Add(this);
        }

        public bool activeInHierarchy =>
            activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Only sets the flag; no OnEnable or OnDisable is called, unlike Unity.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T AddComponent<T>() where T : Component, new() => Attach(new T());

        T Attach<T>(T component) where T : Component
        {
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                Engine.behaviours.Add(behaviour);
                // Awake runs here even on an inactive object, unlike Unity, which waits until the
                // object is first activated.
                behaviour.Call("Awake");
            }
            return component;
        }

        internal GameObject Copy(Transform parent)
        {
            var copy = new GameObject(name) { tag = tag, activeSelf = activeSelf };
            copy.transform.SetParent(parent, false);
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localRotation = transform.localRotation;
            copy.transform.localScale = transform.localScale;
            foreach (Component c in components.Where(c => c != transform))
            {
                copy.Attach(c.CopyFields());
            }
            foreach (Transform child in transform)
            {
                child.gameObject.Copy(copy.transform);
            }
            return copy;
        }

        internal void Remove(Component component)
        {
            components.Remove(component);
            component.destroyed = true;
        }

        internal void DestroyNow()
        {
            foreach (Transform child in transform)
            {
                child.gameObject.DestroyNow();
            }
            transform.SetParent(null, false);
            foreach (Component c in components.ToArray())
            {
                Remove(c);
            }
            all.Remove(this);
            destroyed = true;
        }

        /// <summary>The first active object with this name.</summary>
        public static GameObject Find(string name) => all.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

        /// <summary>
        /// Any tag gives an array, empty if none match, unlike Unity, which throws for a tag that
        /// is not defined.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            all.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();

        /// <summary>
        /// A shallow copy, unlike Unity's Instantiate: references into the copied hierarchy stay on
        /// the originals, a copied behaviour shares the original's invoke and coroutine lists, and
        /// one copied after its original started never gets Start.
        /// </summary>
        internal Component CopyFields() => (Component)MemberwiseClone();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        readonly List<(string method, float due)> invokes = new List<(string, float)>();
        readonly List<(IEnumerator routine, float due, int frame)> coroutines = new List<(IEnumerator, float, int)>();

        internal void Call(string method) =>
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);

        /// <summary>Calls the named method, private ones included, after the given seconds of scaled time.</summary>
        public void Invoke(string methodName, float time) => invokes.Add((methodName, Time.time + time));

        /// <summary>Runs to the routine's first yield now, then on from frame to frame.</summary>
        public void StartCoroutine(IEnumerator routine) => Resume(routine);

        void Resume(IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                // Anything yielded other than WaitForSeconds resumes the next frame, unlike Unity,
                // which waits for a yielded nested routine to finish.
                float wait = routine.Current is WaitForSeconds w ? w.seconds : 0f;
                coroutines.Add((routine, Time.time + wait, Engine.frameCount + 1));
            }
        }

        /// <summary>Runs the invokes and coroutines that are due, after Update.</summary>
        internal void RunScheduled()
        {
            foreach (var invoke in invokes.Where(i => Time.time >= i.due).ToArray())
            {
                invokes.Remove(invoke);
                if (!destroyed) Call(invoke.method);
            }
            foreach (var c in coroutines.Where(c => Time.time >= c.due && Engine.frameCount >= c.frame).ToArray())
            {
                coroutines.Remove(c);
                if (!destroyed && gameObject.activeInHierarchy) Resume(c.routine);
            }
        }
    }

    public class Transform : Component, IEnumerable
    {
        Transform parentTransform;
        readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform parent => parentTransform;

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = parent;
            parent?.children.Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
            }
        }

        public Transform GetChild(int index) => children[index];

        public int childCount => children.Count;

        /// <summary>Enumerates a copy, so children may be destroyed meanwhile.</summary>
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public Vector3 position
        {
            // Parents' localScale is ignored, unlike Unity, where a scaled parent scales its
            // children's offsets.
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 localEulerAngles => localRotation.eulerAngles;

        /// <summary>Turns the object about its own axes.</summary>
        public void Rotate(Vector3 eulers) => localRotation = (localRotation * Quaternion.Euler(eulers.x, eulers.y, eulers.z)).normalized;

        /// <summary>Moves the object along its own axes.</summary>
        public void Translate(Vector3 translation) => localPosition = localPosition + localRotation * translation;

        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));
    }

    public class Material : Object
    {
        public Color color;
    }

    public class MeshRenderer : Component
    {
        /// <summary>
        /// Reading this gives the shared material itself, unlike Unity, where reading material
        /// makes a copy for this renderer.
        /// </summary>
        public Material material;
        public bool enabled = true;
    }

    public class Collider : Component
    {
        public bool isTrigger;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> parameters = new Dictionary<string, bool>();
        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out bool value) && value;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying = true;
        public void Stop() => isPlaying = false;
    }
}
