// Stand-in for the Unity engine (colliders and line casts): plain code written for this project so
// the game's scripts run without Unity. Every collider is a sphere of its radius in world units.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        internal virtual float Radius => 0;
    }

    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        internal override float Radius => radius;
    }

    public class CharacterController : Collider
    {
        public float radius { get; set; } = 0.5f;
        internal override float Radius => radius;
        public void Move(Vector3 motion) => transform.position += motion;
    }

    public struct RaycastHit
    {
        public Vector3 normal { get; set; }
        public float distance { get; set; }
    }

    public static class Physics
    {
        /// <summary>
        /// The nearest solid (non-trigger) sphere that the segment enters from outside.
        /// </summary>
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo)
        {
            hitInfo = default;
            float length = Vector3.Distance(start, end), best = float.MaxValue;
            Vector3 dir = (end - start).normalized;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled || c.isTrigger) continue;
                Vector3 m = start - c.transform.position;
                float r = c.Radius, b = Vector3.Dot(m, dir), q = m.sqrMagnitude - r * r;
                if (q <= 0 || b > 0) continue;
                float disc = b * b - q;
                if (disc < 0) continue;
                float t = -b - Mathf.Sqrt(disc);
                if (t > length || t >= best) continue;
                best = t;
                Vector3 point = start + dir * t;
                hitInfo = new RaycastHit { normal = (point - c.transform.position).normalized, distance = t };
            }
            return best != float.MaxValue;
        }
    }
}
