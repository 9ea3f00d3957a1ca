// Stand-in for Unity's touch input and physics ray casts, as far as a field touch needs them: one finger
// whose touch Engine.Drag queues a frame at a time, and a ray straight into the screen (the camera
// stand-in maps world points to the same screen points) that hits the nearest active collider.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled,
    }

    public struct Touch
    {
        public int fingerId;
        public Vector3 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        internal static readonly Queue<Touch> queued = new Queue<Touch>();
        static readonly List<Touch> touches = new List<Touch>();

        public static int touchCount { get { return touches.Count; } }
        public static Touch GetTouch(int index) { return touches[index]; }

        /// <summary>A new frame's touches: the next queued phase of the finger, if any.</summary>
        internal static void Advance()
        {
            touches.Clear();
            if (queued.Count > 0)
            {
                touches.Add(queued.Dequeue());
            }
        }
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
    }

    public struct RaycastHit
    {
        public Component collider;
        public Vector3 point;
    }

    public static class Physics
    {
        /// <summary>The nearest (smallest z) active, enabled collider whose box or capsule holds the ray's x and y.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = new RaycastHit();
            var hits = Engine.Objects().SelectMany(g => g.components).Where(c => Holds(c, ray.origin)).OrderBy(c => c.transform.position.z);
            hit.collider = hits.FirstOrDefault();
            if (hit.collider == null)
            {
                return false;
            }
            hit.point = new Vector3(ray.origin.x, ray.origin.y, hit.collider.transform.position.z);
            return true;
        }

        static bool Holds(Component c, Vector3 p)
        {
            Vector3 at = c.transform.position;
            if (c is BoxCollider box && box.enabled)
            {
                at = at + box.center;
                return System.Math.Abs(p.x - at.x) <= box.size.x / 2 && System.Math.Abs(p.y - at.y) <= box.size.y / 2;
            }
            if (c is CapsuleCollider capsule && capsule.enabled)
            {
                at = at + capsule.center;
                return System.Math.Abs(p.x - at.x) <= capsule.radius && System.Math.Abs(p.y - at.y) <= capsule.height / 2;
            }
            return false;
        }
    }
}
