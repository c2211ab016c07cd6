// Stand-in for the Unity engine (not Unity's code): objects, components, transforms and the frame loop, so that
// the game's MonoBehaviours run outside the engine. Nothing is drawn. Host plays the engine's part.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }
        internal bool destroyed;

        /// <summary>
        /// Only this conversion treats a destroyed object as gone; == null compares references
        /// here. Unity overloads == so that a destroyed object equals null.
        /// </summary>
        public static implicit operator bool(Object o) => o is not null && !o.destroyed;

        /// <summary>
        /// Copies only public fields, and remaps only those that point into the copied tree. Unity
        /// copies every serialized field, private ones marked SerializeField included.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            var copies = new Dictionary<Object, Object>();
            var source = original as GameObject ?? ((Component)(object)original).gameObject;
            source.CopyTree(copies);
            foreach (var copy in copies.Values.OfType<Component>())
            {
                foreach (var field in copy.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                {
                    if (field.GetValue(copy) is Object value && copies.TryGetValue(value, out var inCopy)) field.SetValue(copy, inCopy);
                }
            }
            return (T)copies[original];
        }

        /// <summary>
        /// Takes effect at once and detaches the object, so its parent's childCount drops within
        /// the same loop. Unity delays destruction to the end of the frame and sends OnDestroy,
        /// which never happens here.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject go) GameObject.Deactivating(go, () => { go.MarkDestroyed(); go.transform.SetParent(null, false); });
            else if (obj) obj.destroyed = true;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool active = true;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            // Every new object gets a RectTransform here, while Unity's new GameObject gets a
            // plain Transform.
            transform = Attach(new RectTransform());
            Host.objects.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Only OnDisable follows a change here; Unity also sends OnEnable when an object turns
        /// active.
        /// </summary>
        public void SetActive(bool value) => Deactivating(this, () => active = value);

        public T AddComponent<T>() where T : Component, new() => Attach(new T());

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        private T Attach<T>(T component) where T : Component
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        private IEnumerable<GameObject> Tree() => transform.children.SelectMany(c => c.gameObject.Tree()).Prepend(this);

        // Runs the change, then sends OnDisable to the behaviours it took out of the active hierarchy.
        internal static void Deactivating(GameObject go, Action change)
        {
            var wasActive = go.Tree().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            change();
            foreach (var behaviour in wasActive.Where(b => !b.gameObject.activeInHierarchy)) behaviour.Send("OnDisable");
        }

        internal void MarkDestroyed()
        {
            foreach (var go in Tree()) { go.destroyed = true; go.components.ForEach(c => c.destroyed = true); Host.objects.Remove(go); }
        }

        internal GameObject CopyTree(Dictionary<Object, Object> copies)
        {
            var copy = new GameObject(copies.Count == 0 ? name + "(Clone)" : name) { active = active };
            copies[this] = copy;
            copies[transform] = copy.transform;
            copy.transform.CopyFrom(transform);
            foreach (var component in components.Where(c => c != transform))
            {
                var clone = copy.Attach((Component)Activator.CreateInstance(component.GetType()));
                foreach (var field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public).Where(f => !f.IsDefined(typeof(NonSerializedAttribute))))
                {
                    field.SetValue(clone, field.GetValue(component));
                }
                copies[component] = clone;
            }
            foreach (var child in transform.children) child.gameObject.CopyTree(copies).transform.SetParent(copy.transform, false);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal bool started;

        // Calls a message (Start, Update, OnDisable) by name, whatever its access, as the engine does.
        internal void Send(string message)
        {
            var key = (GetType(), message);
            if (!messages.TryGetValue(key, out var method))
            {
                for (var type = GetType(); method == null && type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                }
                messages[key] = method;
            }
            method?.CreateDelegate<Action>(this)();
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value);
        }

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.TransformPoint(localPosition);
            set => localPosition = parent == null ? value : parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : parent.rotation.Inverse() * value;
        }

        internal Vector3 lossyScale => parent == null ? localScale : parent.lossyScale.Scale(localScale);

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value.x, value.y, value.z);
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public Vector3 up => rotation * new Vector3(0, 1);
        public Vector3 right => rotation * new Vector3(1, 0);

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            var (worldPosition, worldRotation, worldScale) = (position, rotation, lossyScale);
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            if (!worldPositionStays) return;
            position = worldPosition;
            rotation = worldRotation;
            localScale = newParent == null ? worldScale : worldScale.Unscale(newParent.lossyScale);
        }

        public void SetLocalPositionAndRotation(Vector3 newPosition, Quaternion newRotation)
        {
            localPosition = newPosition;
            localRotation = newRotation;
        }

        internal Vector3 TransformPoint(Vector3 point) => position + rotation * lossyScale.Scale(point);

        internal Vector3 InverseTransformPoint(Vector3 point) => (rotation.Inverse() * (point - position)).Unscale(lossyScale);

        internal virtual void CopyFrom(Transform other) => (localPosition, localRotation, localScale) = (other.localPosition, other.localRotation, other.localScale);
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);

        public Vector2 anchoredPosition
        {
            // Read and written as localPosition here. In Unity it is measured from the anchors, so
            // the two agree only when the anchor point sits at the parent's pivot.
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        // Bottom-left, top-left, top-right, bottom-right, around a pivot at the centre.
        public void GetLocalCorners(Vector3[] corners)
        {
            var (x, y) = (sizeDelta.x / 2, sizeDelta.y / 2);
            corners[0] = new Vector3(-x, -y);
            corners[1] = new Vector3(-x, y);
            corners[2] = new Vector3(x, y);
            corners[3] = new Vector3(x, -y);
        }

        public void GetWorldCorners(Vector3[] corners)
        {
            GetLocalCorners(corners);
            for (var i = 0; i < 4; i++) corners[i] = TransformPoint(corners[i]);
        }

        internal override void CopyFrom(Transform other)
        {
            base.CopyFrom(other);
            if (other is RectTransform rect) sizeDelta = rect.sizeDelta;
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        /// <summary>
        /// Does nothing here; Unity's Clear removes the particles already emitted.
        /// </summary>
        public void Clear() { }
    }

    public class SpaceAttribute : Attribute
    {
        public SpaceAttribute(float height) { }
    }

    public class HideInInspectorAttribute : Attribute { }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    // The engine's part: the scene's objects and the frame loop.
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();

        // One frame: Start for what is new and active, then Update for every active behaviour.
        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            // Only Start and Update are sent, and there is no enabled flag. Unity also sends
            // Awake, OnEnable and LateUpdate, and skips disabled behaviours.
            foreach (var behaviour in Behaviours().Where(b => !b.started).ToList())
            {
                behaviour.started = true;
                behaviour.Send("Start");
            }
            foreach (var behaviour in Behaviours().Where(b => b.started).ToList())
            {
                if (behaviour && behaviour.gameObject.activeInHierarchy) behaviour.Send("Update");
            }
        }

        // Empties the scene, as loading a new scene would.
        public static void LoadEmptyScene()
        {
            foreach (var go in objects.ToList()) go.MarkDestroyed();
        }

        private static IEnumerable<MonoBehaviour> Behaviours() =>
            objects.Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<MonoBehaviour>());
    }
}
