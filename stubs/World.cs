// Stand-in of the Unity engine (not the engine itself): sprites, animators, the camera and 2D physics
// as axis-aligned boxes, as far as the game's scripts use them. Nothing is drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
        public int sortingOrder;

        internal override string Describe() => $"sprite {sprite?.name ?? "none"} {color} order {sortingOrder}";
    }

    public struct AnimatorStateInfo
    {
        public float length { get; internal set; }
    }

    // Keeps its parameters; the clip that would play lasts clipLength seconds.
    public class Animator : Behaviour
    {
        public float clipLength = 1f;
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly HashSet<string> triggers = new HashSet<string>();

        public void SetFloat(string name, float value) => floats[name] = value;

        public float GetFloat(string name) => floats.TryGetValue(name, out var value) ? value : 0;

        public void SetTrigger(string name) => triggers.Add(name);

        public bool GetBool(string name) => triggers.Contains(name);

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { length = clipLength };
    }

    // An orthographic camera on a fixed screen of 1920 by 1080 pixels, 100 pixels to a unit.
    public class Camera : Behaviour
    {
        const float PixelsPerUnit = 100, Width = 1920, Height = 1080;

        public static Camera main => Host.Live<Camera>().FirstOrDefault(camera => camera.CompareTag("MainCamera"));

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var at = transform.position;
            return new Vector3(at.x + (position.x - Width / 2) / PixelsPerUnit, at.y + (position.y - Height / 2) / PixelsPerUnit, at.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var at = transform.position;
            return new Vector3((position.x - at.x) * PixelsPerUnit + Width / 2, (position.y - at.y) * PixelsPerUnit + Height / 2, position.z - at.z);
        }
    }

    public class Rigidbody2D : Component
    {
        internal Vector2? target;

        public Vector2 position { get => transform.position; set => transform.position = value; }

        // Applied at the next physics step.
        public void MovePosition(Vector2 position) => target = position;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal bool Overlaps(Vector2 center, Vector2 boxSize)
        {
            Vector2 mine = (Vector2)transform.position + offset;
            return System.Math.Abs(mine.x - center.x) < (size.x + boxSize.x) / 2 && System.Math.Abs(mine.y - center.y) < (size.y + boxSize.y) / 2;
        }
    }

    public static class Physics2D
    {
        static HashSet<(BoxCollider2D, BoxCollider2D)> touching = new HashSet<(BoxCollider2D, BoxCollider2D)>();

        public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask) =>
            Host.Live<BoxCollider2D>().FirstOrDefault(c => (layerMask & 1 << c.gameObject.layer) != 0 && c.Overlaps(point, size));

        // Moves the bodies, then sends trigger enter and exit to both objects of each pair that begins or
        // stops overlapping.
        internal static void Step()
        {
            foreach (var body in Host.Live<Rigidbody2D>().Where(b => b.target.HasValue))
            {
                body.position = body.target.Value;
                body.target = null;
            }
            var colliders = Host.Live<BoxCollider2D>().OrderBy(c => c.GetInstanceID()).ToList();
            var now = new HashSet<(BoxCollider2D, BoxCollider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    var (a, b) = (colliders[i], colliders[j]);
                    if (a.gameObject != b.gameObject && (a.isTrigger || b.isTrigger) && a.Overlaps((Vector2)b.transform.position + b.offset, b.size))
                    {
                        now.Add((a, b));
                    }
                }
            }
            foreach (var (a, b) in now.Except(touching).ToList())
            {
                Send(a, "OnTriggerEnter2D", b);
                Send(b, "OnTriggerEnter2D", a);
            }
            foreach (var (a, b) in touching.Except(now).ToList())
            {
                Send(a, "OnTriggerExit2D", b);
                Send(b, "OnTriggerExit2D", a);
            }
            touching = now;
        }

        internal static void Clear() => touching.Clear();

        // Sent to the awake scripts of an active object, also disabled ones, as the engine does.
        static void Send(Collider2D to, string message, Collider2D other)
        {
            if (!to.destroyed && to.gameObject.activeInHierarchy)
            {
                foreach (var script in to.gameObject.components.OfType<MonoBehaviour>().Where(s => s.awoken).ToList())
                {
                    script.Send(message, other);
                }
            }
        }
    }
}
