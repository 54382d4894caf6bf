// Stands in for the Unity engine, which can't be had here: the object model that the game's
// scripts call (objects, components, transforms, behaviours and their coroutines and timers).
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

        // As in Unity, a destroyed object is false and equals null.
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => a && b ? ReferenceEquals(a, b) : !a && !b;
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static void Destroy(Object obj, float t = 0) => Engine.destroys.Add((obj, Time.time + t));

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent = null)
        {
            GameObject copy = original.Copy(parent);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            Engine.AwakeNew();
            return copy;
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }
        internal List<Component> components = new List<Component>();

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        internal bool activeInHierarchy => activeSelf && !destroyed && (!transform.parent || transform.parent.gameObject.activeInHierarchy);
        internal IEnumerable<GameObject> Tree() => transform.children.SelectMany(c => c.gameObject.Tree()).Prepend(this);

        /// <summary>
        /// Changes only the flag. Unlike Unity, which sends OnEnable or OnDisable to the object's
        /// scripts, this stub calls no script.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;
        public bool CompareTag(string tag) => this.tag == tag;

        public T GetComponent<T>() where T : class => components.OfType<T>().FirstOrDefault();

        // Unity's scene loader gives every serialised array or list an empty value; so does this.
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            for (Type type = typeof(T); type != null; type = type.BaseType)
            {
                foreach (FieldInfo f in type.GetFields(Engine.Fields | BindingFlags.DeclaredOnly))
                {
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && f.GetValue(component) == null && (f.FieldType.IsArray || f.FieldType.IsGenericType))
                    {
                        f.SetValue(component, f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0) : Activator.CreateInstance(f.FieldType));
                    }
                }
            }
            components.Add(component);
            return component;
        }

        internal GameObject Copy(Transform parent)
        {
            GameObject copy = new GameObject(name) { tag = tag, layer = layer, activeSelf = activeSelf };
            copy.transform.parent = parent;
            copy.transform.localScale = transform.localScale;
            foreach (Component c in components.Skip(1))
            {
                // MemberwiseClone leaves lists and object references shared with the original.
                // Unity's Instantiate instead gives the copy its own serialised lists and points
                // references inside the copied hierarchy at the copies.
                Component k = (Component)c.Clone();
                k.gameObject = copy;
                k.awoken = k.started = false;
                if (k is MonoBehaviour m)
                {
                    m.routines = new List<Coroutine>();
                    m.invokes = new List<Coroutine>();
                }
                copy.components.Add(k);
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.Copy(copy.transform).transform.localPosition = child.localPosition;
            }
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        internal bool awoken, started;

        internal object Clone() => MemberwiseClone();
        public bool CompareTag(string tag) => gameObject.CompareTag(tag);
        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();
        /// <summary>
        /// Unlike Unity, which by default skips inactive objects here, this search also returns
        /// components on inactive ones.
        /// </summary>
        public T GetComponentInChildren<T>() where T : class => gameObject.Tree().Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null);
        public T GetComponentInParent<T>() where T : class => GetComponent<T>() ?? (transform.parent ? transform.parent.GetComponentInParent<T>() : null);
    }

    // A child's position follows its parent's; rotation and scale are kept but not composed.
    public class Transform : Component
    {
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion rotation;
        internal List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Vector3 position
        {
            get => parent ? parent.position + localPosition : localPosition;
            set => localPosition = value - (parent ? parent.position : Vector3.zero);
        }

        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 world = position;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = world;
            }
        }

        internal Transform root => parent ? parent.root : this;

        public void Rotate(Vector3 eulers) => rotation.eulerAngles += eulers;
        public void Rotate(Vector3 axis, float angle) => Rotate(axis * angle);
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// This is a plain field in this stub, so setting it sends no OnEnable or OnDisable, as
        /// Unity would.
        /// </summary>
        public bool enabled = true;
        internal bool running => enabled && gameObject.activeInHierarchy && !destroyed;
    }

    public class MonoBehaviour : Behaviour
    {
        internal List<Coroutine> routines = new List<Coroutine>(), invokes = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine) => Run(routines, routine);
        public void StopCoroutine(Coroutine routine) => routines.Remove(routine);
        public void StopAllCoroutines() => routines.Clear();
        public void Invoke(string methodName, float time) => Run(invokes, Invoking(methodName, time, 0)).name = methodName;
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Run(invokes, Invoking(methodName, time, repeatRate)).name = methodName;
        public void CancelInvoke(string methodName) => invokes.RemoveAll(c => c.name == methodName);

        IEnumerator Invoking(string methodName, float time, float repeatRate)
        {
            yield return new WaitForSeconds(time);
            do
            {
                Engine.Send(this, methodName);
                yield return new WaitForSeconds(repeatRate);
            } while (repeatRate > 0);
        }

        Coroutine Run(List<Coroutine> list, IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { routine = routine };
            list.Add(coroutine);
            if (!coroutine.Step())
            {
                list.Remove(coroutine);
            }
            return coroutine;
        }
    }

    // Runs its first part at once, then a part each time what it waits for comes: the next frame
    // (null), WaitForSeconds, or the next physics step (WaitForFixedUpdate).
    public class Coroutine
    {
        internal IEnumerator routine;
        internal string name;
        float due;
        int frame;

        internal bool Ready(bool physicsStep) => (routine.Current is WaitForFixedUpdate) == physicsStep && Engine.frame > frame && Time.time >= due - 1e-4f;

        internal bool Step()
        {
            frame = Engine.frame;
            if (!routine.MoveNext())
            {
                return false;
            }
            due = routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
            return true;
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForFixedUpdate { }
}
