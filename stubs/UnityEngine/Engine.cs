// Stands in for the Unity engine, which can't be had here: the engine's own part, which the example
// (playing Unity's host and scene loader) and the tests drive: scenes registered by name, prefabs,
// the frame loop with a fixed step, destroys, and setting a script's private serialised fields.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float Step = 0.02f;
        internal const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        internal static int frame;
        internal static string activeScene, nextScene;
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<(Object obj, float time)> destroys = new List<(Object, float)>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();

        public static void Register(string name, Action build) => scenes[name] = build;

        // Destroys the scene's objects, builds the named one and wakes it, its fields set.
        public static void Load(string name)
        {
            objects.ToList().ForEach(Remove);
            activeScene = name;
            scenes[name]();
            AwakeNew();
        }

        // A prefab is an object that the loop does not run; Instantiate puts copies of it in the scene.
        public static GameObject Prefab(GameObject g)
        {
            objects.RemoveAll(g.Tree().Contains);
            return g;
        }

        public static List<T> All<T>() => objects.SelectMany(g => g.components).OfType<T>().ToList();

        public static void Set(object target, string field, object value) => Field(target, field).SetValue(target, value);
        public static T Get<T>(object target, string field) => (T)Field(target, field).GetValue(target);

        static FieldInfo Field(object target, string field)
        {
            Type type = target.GetType();
            while (type.GetField(field, Fields) == null)
            {
                type = type.BaseType;
            }
            return type.GetField(field, Fields);
        }

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds / Step); i > 0; i--)
            {
                Frame();
            }
        }

        public static void Frame()
        {
            frame++;
            Time.time = frame * Step;
            Time.deltaTime = Step;
            AwakeNew();
            foreach (MonoBehaviour b in Running().Where(b => !b.started))
            {
                b.started = true;
                Send(b, "Start");
            }
            Each("FixedUpdate");
            Physics2D.Simulate();
            Tick(true);
            Each("Update");
            Tick(false);
            Each("LateUpdate");
            foreach ((Object obj, float time) due in destroys.Where(d => d.time <= Time.time + 1e-4f).ToList())
            {
                destroys.Remove(due);
                Remove(due.obj);
            }
            Input.EndFrame();
            if (nextScene != null)
            {
                Load(nextScene);
                nextScene = null;
            }
        }

        internal static void AwakeNew()
        {
            foreach (MonoBehaviour b in Running().Where(b => !b.awoken))
            {
                b.awoken = true;
                Send(b, "Awake");
            }
        }

        static List<MonoBehaviour> Running() => All<MonoBehaviour>().Where(b => b.running).ToList();

        static void Each(string message)
        {
            foreach (MonoBehaviour b in Running().Where(b => b.started && b.running))
            {
                Send(b, message);
            }
        }

        // Resumes the coroutines and timers whose wait is over: after the physics step those waiting
        // for it, later in the frame the others.
        static void Tick(bool physicsStep)
        {
            foreach (MonoBehaviour b in Running())
            {
                foreach (List<Coroutine> list in new[] { b.routines, b.invokes })
                {
                    foreach (Coroutine c in list.ToList().Where(c => list.Contains(c) && b.running && c.Ready(physicsStep) && !c.Step()))
                    {
                        list.Remove(c);
                    }
                }
            }
        }

        // Calls a script's method by name, private or public, as Unity sends its messages.
        internal static void Send(MonoBehaviour script, string method, object argument = null)
        {
            MethodInfo m = script.GetType().GetMethod(method, Fields);
            m?.Invoke(script, m.GetParameters().Length == 0 ? null : new[] { argument });
        }

        static void Remove(Object obj)
        {
            if (!obj)
            {
                return;
            }
            List<GameObject> tree = obj is GameObject g ? g.Tree().ToList() : new List<GameObject>();
            List<Component> parts = obj is Component c ? new List<Component> { c } : tree.SelectMany(o => o.components).ToList();
            foreach (MonoBehaviour b in parts.OfType<MonoBehaviour>().Where(b => b.awoken))
            {
                Send(b, "OnDisable");
                Send(b, "OnDestroy");
            }
            parts.ForEach(p => p.destroyed = true);
            tree.ForEach(o => o.destroyed = true);
            objects.RemoveAll(tree.Contains);
            (obj as Component)?.gameObject.components.Remove((Component)obj);
        }
    }
}
