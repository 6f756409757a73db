// Stand-in for Unity: plain box physics. Colliders are axis-aligned boxes; a CharacterController is pushed out
// of solid boxes the shortest way and reports what it touches.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool isTrigger;

        internal virtual Vector3 Center => transform.position;
        internal virtual Vector3 HalfSize => Vector3.zero;

        internal bool Overlaps(Collider other)
        {
            for (int axis = 0; axis < 3; axis++)
            {
                if (Mathf.Abs(Center[axis] - other.Center[axis]) >= HalfSize[axis] + other.HalfSize[axis]) return false;
            }
            return true;
        }

        internal static IEnumerable<Collider> All() => Object.FindObjectsOfType<Collider>();
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1f, 1f, 1f);

        internal override Vector3 Center => transform.position + center;
        internal override Vector3 HalfSize => size / 2f;
    }

    public class CharacterController : Collider
    {
        public float radius = 0.5f;
        public float height = 2f;
        public Vector3 center;
        public bool isGrounded { get; private set; }
        private HashSet<Collider> touching = new HashSet<Collider>();

        internal override Vector3 Center => transform.position + center;
        internal override Vector3 HalfSize => new Vector3(radius, height / 2f, radius);

        public void Move(Vector3 motion)
        {
            transform.position += motion;
            isGrounded = false;
            var others = All().Where(c => c.gameObject != gameObject).ToList();
            foreach (var solid in others.Where(c => !c.isTrigger && Overlaps(c)))
            {
                // the shortest way out, along one axis
                int axis = 0;
                float push = float.MaxValue;
                for (int a = 0; a < 3; a++)
                {
                    float reach = HalfSize[a] + solid.HalfSize[a];
                    float up = solid.Center[a] + reach - Center[a], down = solid.Center[a] - reach - Center[a];
                    float shortest = up < -down ? up : down;
                    if (Mathf.Abs(shortest) < Mathf.Abs(push)) { axis = a; push = shortest; }
                }
                var normal = Vector3.zero;
                normal[axis] = push > 0f ? 1f : -1f;
                transform.position += normal * Mathf.Abs(push);
                // OnControllerColliderHit goes out only for sideways pushes, so landing on or
                // bumping up against a box sends none, unlike Unity, which reports ground hits
                // too.
                if (axis == 1 && push > 0f) isGrounded = true;
                else if (axis != 1) StandIn.SendToAll(gameObject, "OnControllerColliderHit", new ControllerColliderHit { gameObject = solid.gameObject, normal = normal });
            }
            var now = new HashSet<Collider>(others.Where(c => c.isTrigger && Overlaps(c)));
            // Only entries are reported: no OnTriggerStay or OnTriggerExit is sent when a trigger
            // is left, unlike Unity.
            foreach (var trigger in now.Where(c => !touching.Contains(c)).ToList())
            {
                StandIn.SendToAll(trigger.gameObject, "OnTriggerEnter", this);
                StandIn.SendToAll(gameObject, "OnTriggerEnter", trigger);
            }
            touching = now;
        }
    }

    public class ControllerColliderHit
    {
        public GameObject gameObject { get; internal set; }
        public Vector3 normal { get; internal set; }
    }

    public struct RaycastHit
    {
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics
    {
        // Sweeps a sphere (taken as a box of its radius) along a ray and finds the first solid box it meets.
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            direction = direction.normalized;
            bool found = false;
            foreach (var box in Collider.All().Where(c => !c.isTrigger && !(c is CharacterController)))
            {
                float enter = 0f, exit = maxDistance;
                int enterAxis = -1;
                for (int a = 0; a < 3 && enter <= exit; a++)
                {
                    float min = box.Center[a] - box.HalfSize[a] - radius, max = box.Center[a] + box.HalfSize[a] + radius;
                    if (Mathf.Abs(direction[a]) < 1e-6f)
                    {
                        if (origin[a] <= min || origin[a] >= max) enter = float.MaxValue;
                        continue;
                    }
                    float t1 = (min - origin[a]) / direction[a], t2 = (max - origin[a]) / direction[a];
                    if (Mathf.Min(t1, t2) > enter) { enter = Mathf.Min(t1, t2); enterAxis = a; }
                    exit = Mathf.Min(exit, Mathf.Max(t1, t2));
                }
                if (enterAxis < 0 || enter > exit || (found && enter >= hitInfo.distance)) continue;
                var normal = Vector3.zero;
                normal[enterAxis] = direction[enterAxis] > 0f ? -1f : 1f;
                hitInfo = new RaycastHit { normal = normal, distance = enter };
                found = true;
            }
            return found;
        }
    }
}
