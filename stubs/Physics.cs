// Stand-in for the engine's physics: sphere colliders that raise trigger messages when they
// overlap, and ray casts against them. There is no physics engine: no rigid bodies, forces or
// other collider shapes.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        internal virtual float WorldRadius => 0f;

        /// <summary>The topmost object with a collider above this one, found once: colliders of one body never touch.</summary>
        internal GameObject Body => body ??= FindBody();

        [System.NonSerialized] private GameObject body;
        [System.NonSerialized] internal int id;
        [System.NonSerialized] internal int slot;

        private GameObject FindBody()
        {
            GameObject top = gameObject;
            for (Transform t = transform.parent; t is not null; t = t.parent)
            {
                if (t.gameObject.GetComponent<Collider>() is not null)
                {
                    top = t.gameObject;
                }
            }
            return top;
        }

        internal bool Active => !destroyed && enabled && gameObject.activeInHierarchy && gameObject.InScene;
    }

    public class SphereCollider : Collider
    {
        /// <summary>In world units.</summary>
        public float radius = 0.5f;

        /// <summary>
        /// The sphere's centre is always the transform's position and its radius is used as it
        /// stands, so the object's scale has no effect here, unlike Unity, where a sphere collider
        /// has a centre offset and its radius grows with the largest axis of the object's world
        /// scale.
        /// </summary>
        internal override float WorldRadius => radius;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics
    {
        internal static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        /// <summary>After each fixed step: pairs that start or stop overlapping get OnTriggerEnter or OnTriggerExit.</summary>
        internal static void Step()
        {
            // Sorted along x, so each collider is only paired with those within reach along x.
            Collider[] active = Runtime.colliders.Where(c => c.Active).OrderBy(c => c.transform.position.x).ToArray();
            GameObject[] bodies = active.Select(c => c.Body).ToArray();
            Vector3[] centres = active.Select(c => c.transform.position).ToArray();
            float[] radii = active.Select(c => c.WorldRadius).ToArray();
            float maxRadius = radii.DefaultIfEmpty(0f).Max();
            touching.RemoveWhere(pair => !pair.Item1.Active || !pair.Item2.Active);
            List<(Collider, Collider)> entered = new List<(Collider, Collider)>();
            List<(Collider, Collider)> exited = new List<(Collider, Collider)>();
            for (int i = 0; i < active.Length; i++)
            {
                for (int j = i + 1; j < active.Length && centres[j].x - centres[i].x < radii[i] + maxRadius; j++)
                {
                    // Any pair where at least one collider is a trigger gets trigger messages
                    // here, even though there are no rigid bodies, while Unity sends trigger
                    // messages only when one of the two objects also has a Rigidbody.
                    if ((!active[i].isTrigger && !active[j].isTrigger) || ReferenceEquals(bodies[i], bodies[j]))
                    {
                        continue;
                    }
                    float reach = radii[i] + radii[j];
                    (Collider, Collider) pair = Order(active[i], active[j]);
                    if ((centres[i] - centres[j]).sqrMagnitude < reach * reach && touching.Add(pair))
                    {
                        entered.Add(pair);
                    }
                }
            }
            for (int i = 0; i < active.Length; i++)
            {
                active[i].slot = i;
            }
            foreach ((Collider a, Collider b) in touching.ToArray())
            {
                float reach = radii[a.slot] + radii[b.slot];
                if ((centres[a.slot] - centres[b.slot]).sqrMagnitude >= reach * reach)
                {
                    touching.Remove((a, b));
                    exited.Add((a, b));
                }
            }
            Notify(exited, m => m.OnTriggerExit);
            Notify(entered, m => m.OnTriggerEnter);
        }

        private static (Collider, Collider) Order(Collider a, Collider b)
        {
            return a.id < b.id ? (a, b) : (b, a);
        }

        private static void Notify(List<(Collider, Collider)> pairs, System.Func<Messages, System.Reflection.MethodInfo> message)
        {
            foreach ((Collider a, Collider b) in pairs)
            {
                Tell(a, b, message);
                Tell(b, a, message);
            }
        }

        private static void Tell(Collider receiver, Collider other, System.Func<Messages, System.Reflection.MethodInfo> message)
        {
            if (!receiver.Active)
            {
                return;
            }
            foreach (Behaviour behaviour in receiver.gameObject.components.OfType<Behaviour>().ToArray())
            {
                if (Runtime.Live(behaviour))
                {
                    Runtime.Send(behaviour, message(behaviour.messages), other);
                }
            }
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider collider in Runtime.colliders.Where(c => c.Active))
            {
                Vector3 toCentre = collider.transform.position - ray.origin;
                float along = Vector3.Dot(toCentre, ray.direction);
                float missSquared = toCentre.sqrMagnitude - along * along;
                float radius = collider.WorldRadius;
                if (missSquared > radius * radius)
                {
                    continue;
                }
                float entry = along - Mathf.Sqrt(radius * radius - missSquared);
                // A ray that starts inside a sphere reports that sphere at distance 0 in this
                // stub, whereas Unity's ray casts do not report colliders that already contain the
                // ray's origin.
                float distance = entry < 0f ? 0f : entry;
                if (along + Mathf.Sqrt(radius * radius - missSquared) >= 0f && distance <= maxDistance)
                {
                    hits.Add(new RaycastHit { collider = collider, distance = distance });
                }
            }
            // Hits come back sorted from nearest to farthest here, while Unity's RaycastAll gives
            // no particular order.
            return hits.OrderBy(h => h.distance).ToArray();
        }
    }
}
