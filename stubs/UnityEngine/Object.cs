// Stand-in for the Unity engine: objects, game objects, components and behaviours.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string _name;

        public virtual string name
        {
            get => _name;
            set => _name = value;
        }

        // A destroyed object compares equal to null, as in the engine.
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            if (a is null && b is null) return true;
            if (b is null) return a.destroyed;
            if (a is null) return b.destroyed;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();

        public static void Destroy(Object obj, float t = 0f) => Engine.Destroy(obj, t);

        public static T Instantiate<T>(T original) where T : Object => Engine.Instantiate(original, null, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Engine.Instantiate(original, null, go =>
            {
                go.transform.position = position;
                go.transform.rotation = rotation;
            });
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Engine.Instantiate(original, parent, null);

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Only constructs the object; Unity's CreateInstance also calls Awake and OnEnable on it.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject => Activator.CreateInstance<T>();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool asset;
        bool _active = true;
        int _layer;

        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            Attach(new Transform());
            Engine.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => _active;
        public bool activeInHierarchy => _active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
        internal bool inScene => transform.parent is null ? !asset : transform.parent.gameObject.inScene;

        public int layer
        {
            get => _layer;
            set
            {
                if (value < 0 || value > 31)
                {
                    Debug.LogError("A game object can only be in one layer. The layer needs to be in the range [0...31]");
                    return;
                }
                _layer = value;
            }
        }

        public void SetActive(bool value)
        {
            _active = value;
            Engine.RefreshTree(this);
        }

        /// <summary>
        /// A plain string compare: a tag that is not defined just gives false here, where Unity
        /// reports an error for it.
        /// </summary>
        public bool CompareTag(string t) => tag == t;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>
        /// DisallowMultipleComponent is not checked, so a second copy is added, where Unity refuses
        /// it.
        /// </summary>
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type need in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                {
                    if (need != null && !need.IsAbstract && GetComponent(need) is null) AddComponent(need);
                }
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Engine.CreateSerializedObjects(c);
            if (c is RectTransform rt)
            {
                // A RectTransform takes the place of the plain Transform.
                Transform old = transform;
                rt.localPosition = old.localPosition;
                rt.localRotation = old.localRotation;
                rt.localScale = old.localScale;
                c.gameObject = this;
                foreach (Transform child in old.children.ToArray()) child.SetParent(rt, false);
                if (old.parent != null) rt.SetParent(old.parent, false);
                old.SetParent(null);
                components[0] = rt;
                return rt;
            }
            Attach(c);
            Engine.Refresh(c);
            return c;
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>() => Tree().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();

        /// <summary>
        /// Inactive game objects on the way up are searched too, unlike Unity's default, which
        /// skips them.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        internal IEnumerable<GameObject> Tree() => new[] { this }.Concat(transform.children.SelectMany(c => c.gameObject.Tree()));

        public static GameObject FindGameObjectWithTag(string tag) => Engine.SceneObjects().FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public bool CompareTag(string t) => gameObject.CompareTag(t);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                m_Enabled = value;
                Engine.Refresh(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool live;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in Engine.coroutines.Where(c => c.owner == this)) c.done = true;
        }

        public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Time.time + time));

        public void CancelInvoke(string methodName) => Engine.invokes.RemoveAll(i => i.owner == this && i.method == methodName);
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal int frame;
        internal float resumeAt;
        internal Coroutine inner;
    }
}
