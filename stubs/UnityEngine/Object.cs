// Stand-in for the Unity engine, not the engine itself: objects, game objects, components and
// behaviours, as far as the game's scripts and the host program use them.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        readonly int id = ++lastId;
        public string name;
        // Set at the end of the frame in which Destroy was called; the object then equals null.
        internal bool destroyed;

        public int GetInstanceID()
        {
            return id;
        }

        public static bool operator ==(Object a, Object b)
        {
            return ReferenceEquals(a, b) || (Dead(a) && Dead(b));
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return id;
        }

        static bool Dead(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        /// <summary>
        /// Copies a prefab into the scene: each component gets the prefab's public and
        /// [SerializeField] field values, a List its own copy; private fields keep their initial values.
        /// </summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject source = (GameObject)original;
            GameObject copy = new GameObject(source.name + "(Clone)");
            copy.tag = source.tag;
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            foreach (Component part in source.components.Skip(1))
            {
                Engine.CopyFields(part, copy.AddComponent(part.GetType()));
            }
            return copy;
        }

        /// <summary>Takes effect at the end of the current frame.</summary>
        public static void Destroy(Object target)
        {
            Engine.toDestroy.Add(target);
        }

        public static T[] FindObjectsOfType<T>()
        {
            return Engine.scene.SelectMany(go => go.components.OfType<T>()).ToArray();
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();
        readonly bool inScene;

        public GameObject(string name) : this(name, true)
        {
        }

        // A prefab is not in the scene: it neither starts nor updates, and Find does not see it.
        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            this.inScene = inScene;
            transform = AddComponent<Transform>();
            if (inScene)
            {
                Engine.scene.Add(this);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        internal Component AddComponent(System.Type type)
        {
            Component part = (Component)System.Activator.CreateInstance(type);
            part.gameObject = this;
            components.Add(part);
            if (inScene && part is MonoBehaviour)
            {
                Engine.toStart.Add((MonoBehaviour)part);
            }
            return part;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public static GameObject Find(string name)
        {
            return Engine.scene.FirstOrDefault(go => go.name == name);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.scene.Where(go => go.tag == tag).ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        /// <summary>Calls the named method, private too, on each behaviour of this object.</summary>
        public void SendMessage(string methodName, SendMessageOptions options)
        {
            Engine.Send(gameObject, methodName);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            Engine.Send(gameObject, methodName, value);
        }
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation;
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public void Invoke(string methodName, float time)
        {
            Engine.timers.Add((this, Time.time + time, methodName, null));
        }

        public void StartCoroutine(string methodName)
        {
            Engine.Resume(this, (IEnumerator)Engine.Call(this, methodName));
        }
    }
}
