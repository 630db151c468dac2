// Stand-in for the Unity engine, not the engine itself: the frame loop with its 2D physics step,
// the scene list, and the inspector's field setting, which the host program uses in place of the
// Unity editor and player. Also Time, Input, Application and the other small engine types.
// There is no screen: the host gives the pointer in world units, and Camera.main.ScreenToWorldPoint
// gives it back at the camera's depth.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal static readonly List<MonoBehaviour> toStart = new List<MonoBehaviour>();
        internal static readonly HashSet<Object> toDestroy = new HashSet<Object>();
        internal static readonly List<(MonoBehaviour owner, float due, string method, IEnumerator routine)> timers =
            new List<(MonoBehaviour, float, string, IEnumerator)>();
        static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static HashSet<(Collider2D, Collider2D)> overlaps = new HashSet<(Collider2D, Collider2D)>();
        internal static int loadedLevel;

        /// <summary>Registers a scene builder; the first one added is scene 0.</summary>
        public static void AddScene(string name, Action build)
        {
            scenes.Add((name, build));
        }

        /// <summary>A prefab: an object outside the scene, for Instantiate to copy.</summary>
        public static GameObject Prefab(string name)
        {
            return new GameObject(name, false);
        }

        /// <summary>Sets a field as the editor's inspector does, private [SerializeField] ones too.</summary>
        public static void SetField(Object target, string field, object value)
        {
            target.GetType().GetField(field, AnyInstance).SetValue(target, value);
        }

        /// <summary>
        /// One frame: the new behaviours start, a physics step, Update, the invokes and coroutines
        /// that are due, then the destroys. keysDown are the keys pressed in this frame.
        /// </summary>
        public static void Frame(float deltaTime, params KeyCode[] keysDown)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Input.keysDown = keysDown;
            while (toStart.Count > 0)
            {
                MonoBehaviour behaviour = toStart[0];
                toStart.RemoveAt(0);
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            Step(deltaTime);
            // An object destroyed earlier in this frame gets no more Updates.
            foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>())
            {
                if (behaviour.started && !toDestroy.Contains(behaviour.gameObject))
                {
                    Call(behaviour, "Update");
                }
            }
            foreach (var timer in timers.Where(t => t.due <= Time.time).ToList())
            {
                timers.Remove(timer);
                if (timer.owner.gameObject.destroyed)
                {
                    continue;
                }
                if (timer.method != null)
                {
                    Call(timer.owner, timer.method);
                }
                else
                {
                    Resume(timer.owner, timer.routine);
                }
            }
            foreach (Object target in toDestroy.ToList())
            {
                Remove(target);
            }
            toDestroy.Clear();
            Input.keysDown = new KeyCode[0];
        }

        /// <summary>
        /// Each body moves by its velocity until its circle first touches a circle collider that is
        /// not a trigger; there it stops, and both objects get OnCollisionEnter2D with the contact
        /// point on the touched collider. Then each non-trigger circle that has started to overlap a
        /// trigger is sent to the trigger's OnTriggerEnter2D. No gravity, no bounce.
        /// </summary>
        static void Step(float deltaTime)
        {
            Collider2D[] colliders = Object.FindObjectsOfType<Collider2D>();
            CircleCollider2D[] solids = colliders.OfType<CircleCollider2D>().Where(c => !c.isTrigger).ToArray();
            foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>())
            {
                if (body.velocity.x == 0 && body.velocity.y == 0)
                {
                    continue;
                }
                Vector2 from = body.transform.position;
                Vector2 step = body.velocity * deltaTime;
                CircleCollider2D own = body.GetComponent<CircleCollider2D>();
                CircleCollider2D hit = null;
                float first = 1;
                foreach (CircleCollider2D other in own == null ? new CircleCollider2D[0] : solids)
                {
                    float t = TimeOfImpact(from - (Vector2)other.transform.position, step, own.radius + other.radius);
                    if (other.gameObject != body.gameObject && t <= first && (hit == null || t < first))
                    {
                        hit = other;
                        first = t;
                    }
                }
                body.transform.position = from + step * first;
                if (hit != null)
                {
                    body.velocity = Vector2.zero;
                    Vector2 contact = hit.ClosestPoint(body.transform.position);
                    Send(body.gameObject, "OnCollisionEnter2D", new Collision2D(hit.gameObject, contact));
                    Send(hit.gameObject, "OnCollisionEnter2D", new Collision2D(body.gameObject, contact));
                }
            }
            var now = new List<(Collider2D, Collider2D)>();
            foreach (Collider2D trigger in colliders.Where(c => c.isTrigger))
            {
                foreach (CircleCollider2D other in solids)
                {
                    Vector2 centre = other.transform.position;
                    if (Vector2.Distance(trigger.ClosestPoint(centre), centre) <= other.radius)
                    {
                        now.Add((trigger, other));
                    }
                }
            }
            foreach (var pair in now.Where(p => !overlaps.Contains(p)))
            {
                Send(pair.Item1.gameObject, "OnTriggerEnter2D", pair.Item2);
            }
            overlaps = new HashSet<(Collider2D, Collider2D)>(now);
        }

        // The fraction of the step at which a circle offset by d from another and moving by step
        // first lies within reach of it: 0 when it already does, above 1 when it never does.
        static float TimeOfImpact(Vector2 d, Vector2 step, float reach)
        {
            float near = d.x * d.x + d.y * d.y - reach * reach;
            float a = step.x * step.x + step.y * step.y;
            float b = d.x * step.x + d.y * step.y;
            if (near <= 0)
            {
                return 0;
            }
            if (a == 0 || b >= 0 || b * b - a * near < 0)
            {
                return 2;
            }
            return (-b - (float)Math.Sqrt(b * b - a * near)) / a;
        }

        static void Remove(Object target)
        {
            target.destroyed = true;
            if (target is GameObject go)
            {
                scene.Remove(go);
                go.components.ForEach(part => part.destroyed = true);
            }
            else
            {
                ((Component)target).gameObject.components.Remove((Component)target);
            }
        }

        internal static void Load(int index)
        {
            scene.ToList().ForEach(Remove);
            toStart.Clear();
            toDestroy.Clear();
            timers.Clear();
            overlaps.Clear();
            loadedLevel = index;
            scenes[index].build();
        }

        internal static void Load(string name)
        {
            Load(scenes.FindIndex(s => s.name == name));
        }

        internal static string LevelName()
        {
            return scenes[loadedLevel].name;
        }

        internal static object Call(MonoBehaviour behaviour, string name, params object[] args)
        {
            var key = (behaviour.GetType(), name, args.Length);
            MethodInfo method;
            if (!methods.TryGetValue(key, out method))
            {
                method = behaviour.GetType().GetMethods(AnyInstance).FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Length);
                methods[key] = method;
            }
            return method == null ? null : method.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        internal static void Send(GameObject target, string name, params object[] args)
        {
            foreach (MonoBehaviour behaviour in target.components.OfType<MonoBehaviour>().ToList())
            {
                Call(behaviour, name, args);
            }
        }

        internal static void Resume(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                WaitForSeconds wait = routine.Current as WaitForSeconds;
                timers.Add((owner, Time.time + (wait == null ? 0 : wait.seconds), null, routine));
            }
        }

        internal static void CopyFields(Component from, Component to)
        {
            foreach (FieldInfo field in from.GetType().GetFields(AnyInstance))
            {
                if (field.IsPublic || field.IsDefined(typeof(SerializeField)))
                {
                    object value = field.GetValue(from);
                    if (value is IList && !(value is Array))
                    {
                        value = Activator.CreateInstance(value.GetType(), value);
                    }
                    field.SetValue(to, value);
                }
            }
        }
    }

    public static class Time
    {
        public static float deltaTime;
        public static float time;
    }

    public enum KeyCode
    {
        Escape,
    }

    public static class Input
    {
        /// <summary>The pointer, which the host gives in world units.</summary>
        public static Vector3 mousePosition;
        internal static KeyCode[] keysDown = new KeyCode[0];

        public static bool GetKeyDown(KeyCode key)
        {
            return Array.IndexOf(keysDown, key) >= 0;
        }
    }

    /// <summary>
    /// There is no screen: the host gives the pointer in world units. The camera stands 10 units
    /// back, as in a 2D scene, so a pointer at depth 0 comes back at the camera's depth.
    /// </summary>
    public class Camera
    {
        public static readonly Camera main = new Camera();

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return new Vector3(position.x, position.y, position.z - 10);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }
    }

    public static class Application
    {
        public static int loadedLevel
        {
            get { return Engine.loadedLevel; }
        }

        public static string loadedLevelName
        {
            get { return Engine.LevelName(); }
        }

        /// <summary>Destroys the current scene's objects and builds the scene with that index.</summary>
        public static void LoadLevel(int index)
        {
            Engine.Load(index);
        }

        public static void LoadLevel(string name)
        {
            Engine.Load(name);
        }
    }

    public enum SendMessageOptions
    {
        DontRequireReceiver,
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }
}
