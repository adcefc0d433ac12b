// Stand-in for the Unity engine (UnityEngine), which no registry serves: GameObjects, components,
// the Awake/Start/Update lifecycle and coroutines, run one frame at a time by a host through Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The host's side of the player loop: loads the scene built so far and runs its frames.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static double time;
        internal static int frame;
        static bool loaded;

        /// <summary>
        /// True while any coroutine is still running or an active component waits for its Start.
        /// </summary>
        public static bool Busy => routines.Count > 0 || Live().Exists(b => !b.started);

        public static void Clear()
        {
            objects.Clear();
            routines.Clear();
            loaded = false;
        }

        /// <summary>
        /// Awake runs for every component on an active object, once the scene's fields are set.
        /// </summary>
        public static void Load()
        {
            loaded = true;
            Wake();
        }

        internal static void Wake()
        {
            if (!loaded)
                return;
            foreach (MonoBehaviour behaviour in Live())
            {
                if (!behaviour.awake)
                {
                    behaviour.awake = true;
                    behaviour.Call("Awake");
                }
            }
        }

        static List<MonoBehaviour> Live()
        {
            return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
        }

        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            time += deltaTime;
            frame++;
            List<MonoBehaviour> live = Live();
            foreach (MonoBehaviour behaviour in live.Where(b => !b.started))
            {
                behaviour.started = true;
                behaviour.Call("Start");
            }
            foreach (MonoBehaviour behaviour in live.Where(b => b.gameObject.activeInHierarchy))
                behaviour.Call("Update");
            foreach (Coroutine routine in routines.ToArray())
            {
                if (routines.Contains(routine) && routine.frame < frame && routine.wakeAt <= time)
                    routine.Resume();
            }
            DG.Tweening.DOTween.Step(deltaTime);
        }
    }

    /// <summary>
    /// A running coroutine, as StartCoroutine hands it back to stop it by.
    /// </summary>
    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator body;
        internal int frame;
        internal double wakeAt;

        internal void Resume()
        {
            if (!body.MoveNext())
            {
                Engine.routines.Remove(this);
                return;
            }
            frame = Engine.frame;
            // A small margin keeps the sum of float steps from missing the frame that is due.
            wakeAt = body.Current is WaitForSeconds wait ? Engine.time + wait.seconds - 1e-4 : 0;
        }
    }

    public class GameObject
    {
        public string name;
        bool active = true;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<RectTransform>();
            Engine.objects.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            active = value;
            if (value)
                Engine.Wake();
            else
                Engine.routines.RemoveAll(r => !r.owner.gameObject.activeInHierarchy);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            // As Unity's serializer does, an event field is never null.
            foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (typeof(Events.UnityEventBase).IsAssignableFrom(field.FieldType) && field.GetValue(component) == null)
                    field.SetValue(component, Activator.CreateInstance(field.FieldType));
            }
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }
    }

    public class Component
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awake, started;

        /// <summary>
        /// Runs the body at once up to its first yield; the rest runs in later frames.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine started = new Coroutine { owner = this, body = routine };
            Engine.routines.Add(started);
            started.Resume();
            return started;
        }

        public void StopCoroutine(Coroutine routine) => Engine.routines.Remove(routine);

        public static void print(object message)
        {
            Console.WriteLine(message);
        }

        internal void Call(string method)
        {
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)
                ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }

    /// <summary>
    /// Position and rotation are the local ones, as nothing here reads world space.
    /// </summary>
    public class Transform : Component
    {
        public Transform parent;
        public Vector3 localPosition;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Vector3 position => localPosition;

        public Vector3 localEulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value.x, value.y, value.z);
        }
    }

    public class RectTransform : Transform
    {
        public Vector3 anchoredPosition3D;
        public Vector2 sizeDelta;
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForFixedUpdate { }

    public class Sprite
    {
        public string name;
    }

    public class TextAsset
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    public class Animation : Component { }

    public class AnimationClip { }

    public class ScriptableObject
    {
        public string name;
    }

    public static class Application
    {
        public static event Action quitting;

        public static void Quit()
        {
            quitting?.Invoke();
        }
    }

    public class SerializeField : Attribute { }

    public class HideInInspector : Attribute { }

    public class TextAreaAttribute : Attribute { }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }
}
