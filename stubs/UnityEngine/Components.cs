// Stand-in for the Unity engine, not the engine itself: the 2D physics, rendering, sound, animation
// and UI components that the game's scripts and the host program use. Nothing is drawn or heard.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class Collider2D : Component
    {
        public bool isTrigger;

        /// <summary>The point of this collider nearest to position: position itself when inside.</summary>
        public abstract Vector2 ClosestPoint(Vector2 position);
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        public override Vector2 ClosestPoint(Vector2 position)
        {
            Vector2 centre = transform.position;
            float distance = Vector2.Distance(position, centre);
            return distance <= radius ? position : centre + (position - centre) * (radius / distance);
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        public override Vector2 ClosestPoint(Vector2 position)
        {
            Vector2 centre = transform.position;
            return new Vector2(Math.Clamp(position.x, centre.x - size.x / 2, centre.x + size.x / 2),
                               Math.Clamp(position.y, centre.y - size.y / 2, centre.y + size.y / 2));
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;

        /// <summary>The force acts over one 0.02 s physics step on a mass of 1.</summary>
        public void AddForce(Vector2 force)
        {
            velocity = velocity + force * 0.02f;
        }
    }

    public struct ContactPoint2D
    {
        public Vector2 point;
    }

    public class Collision2D
    {
        public readonly GameObject gameObject;
        public readonly ContactPoint2D[] contacts;

        internal Collision2D(GameObject other, Vector2 point)
        {
            gameObject = other;
            contacts = new[] { new ContactPoint2D { point = point } };
        }

        public Transform transform
        {
            get { return gameObject.transform; }
        }
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    /// <summary>There is no audio device: Play only counts that it played.</summary>
    public class AudioSource : Component
    {
        public int timesPlayed;

        public void Play()
        {
            timesPlayed++;
        }
    }

    public class Animator : Component
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
        }

        public bool GetBool(string name)
        {
            return bools.TryGetValue(name, out bool value) && value;
        }
    }

    public class ParticleSystemRenderer : Component
    {
        public string sortingLayerName = "Default";
        public int sortingOrder;
    }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Sprite sprite;
    }
}

namespace UnityEngine.SceneManagement
{
    // Only so that the scripts' using directive compiles: they call nothing in it.
    public static class SceneManager
    {
    }
}
