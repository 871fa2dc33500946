// Stand-in for the Unity engine, which is not on these machines: the built-in components and a
// plain 2D physics, only as far as the scripts, the example and the tests call them. Devices keep
// what they were asked, and a sound played writes a line; clips and art are blank.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's built-in components and a small 2D physics step that moves bodies, lands
    /// them on boxes and sends trigger enter and exit messages.
    /// </summary>
    public class Camera : Behaviour
    {
        public int cullingMask = -1;
        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();
    }

    public class Animation : Behaviour
    {
        public bool isPlaying;
        /// <summary>
        /// Always reports playing, even with no clip; Unity's Play returns false when there is no
        /// animation to play.
        /// </summary>
        public bool Play() => isPlaying = true;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> parameters = new Dictionary<string, bool>();
        public void SetTrigger(string name) => parameters[name] = true;
        public void ResetTrigger(string name) => parameters[name] = false;
        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.GetValueOrDefault(name);
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1;
        public bool loop;

        public void Play() => Console.WriteLine("sound: " + clip?.name);
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying;
        public void Play() => isPlaying = true;
    }

    public class ScriptableObject : Object { }
    public class Texture2D : Object { }

    public enum ForceMode2D { Impulse }

    public class Rigidbody2D : Component
    {
        public Vector2 linearVelocity;

        /// <summary>
        /// The body's mass is 1, so an impulse is a change of velocity.
        /// </summary>
        public void AddForce(Vector2 force, ForceMode2D mode) => linearVelocity += force;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        internal bool Overlaps(BoxCollider2D other)
        {
            Vector3 a = transform.position, b = other.transform.position;
            // Ignores the transform's scale and rotation, which Unity applies to a box's size.
            return Math.Abs(a.x - b.x) < (size.x + other.size.x) / 2 && Math.Abs(a.y - b.y) < (size.y + other.size.y) / 2;
        }
    }

    /// <summary>
    /// Bodies fall, move by their velocity and land on top of solid boxes; triggers tell both
    /// objects when they start or stop overlapping a box of another body.
    /// </summary>
    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        internal static HashSet<(BoxCollider2D, BoxCollider2D)> contacts = new HashSet<(BoxCollider2D, BoxCollider2D)>();

        internal static void Simulate(float deltaTime)
        {
            var boxes = Object.FindObjectsOfType<BoxCollider2D>().Where(b => b.enabled).ToList();
            foreach (var body in Object.FindObjectsOfType<Rigidbody2D>())
            {
                body.linearVelocity += gravity * deltaTime;
                Vector3 from = body.transform.position;
                Vector3 to = from + new Vector3(body.linearVelocity.x * deltaTime, body.linearVelocity.y * deltaTime);
                var box = boxes.FirstOrDefault(b => b.gameObject == body.gameObject && !b.isTrigger);
                foreach (var ground in boxes)
                {
                    if (box == null || ground.isTrigger || ground.attachedRigidbody != null || body.linearVelocity.y > 0) continue;
                    float top = ground.transform.position.y + ground.size.y / 2, half = box.size.y / 2;
                    if (Math.Abs(to.x - ground.transform.position.x) < (box.size.x + ground.size.x) / 2
                        && from.y - half >= top - 0.01f && to.y - half < top)
                    {
                        to = new Vector3(to.x, top + half, to.z);
                        body.linearVelocity = new Vector2(body.linearVelocity.x, 0);
                    }
                }
                body.transform.position = to;
            }

            var now = new HashSet<(BoxCollider2D, BoxCollider2D)>();
            for (int i = 0; i < boxes.Count; i++)
                for (int j = i + 1; j < boxes.Count; j++)
                    if ((boxes[i].isTrigger || boxes[j].isTrigger) && boxes[i].attachedRigidbody != boxes[j].attachedRigidbody
                        && boxes[i].Overlaps(boxes[j]))
                        now.Add((boxes[i], boxes[j]));
            foreach (var (a, b) in now.Except(contacts))
            {
                a.gameObject.SendMessage("OnTriggerEnter2D", b);
                b.gameObject.SendMessage("OnTriggerEnter2D", a);
            }
            // Pairs with a destroyed collider get no exit message, while Unity by default sends
            // OnTriggerExit2D when a collider is destroyed.
            foreach (var (a, b) in contacts.Except(now).Where(pair => pair.Item1 != null && pair.Item2 != null))
            {
                a.gameObject.SendMessage("OnTriggerExit2D", b);
                b.gameObject.SendMessage("OnTriggerExit2D", a);
            }
            contacts = now;
        }
    }
}
