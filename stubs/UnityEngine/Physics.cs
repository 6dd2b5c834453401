// Stand-in for Unity's physics: sphere colliders, a ray test against them, and trigger messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool isTrigger;
    }

    // Centred at its transform.
    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
    }

    public struct RaycastHit
    {
        public Collider collider;
    }

    public static class Physics
    {
        internal static readonly HashSet<(SphereCollider, SphereCollider)> overlapping = new HashSet<(SphereCollider, SphereCollider)>();

        private static List<SphereCollider> Active() =>
            GameObject.all.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<SphereCollider>()).ToList();

        // The nearest collider the ray hits.
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = new RaycastHit();
            float nearest = float.MaxValue;
            foreach (SphereCollider c in Active())
            {
                Vector3 toCentre = c.transform.position - ray.origin;
                float along = Vector3.Dot(toCentre, ray.direction);
                float miss = toCentre.magnitude * toCentre.magnitude - along * along;
                if (miss > c.radius * c.radius) continue;
                float t = along - (float)Math.Sqrt(c.radius * c.radius - miss);
                // A ray starting inside a sphere takes its far side and counts as a hit here,
                // unlike Unity, which does not detect colliders that contain the origin.
                if (t < 0) t = along + (float)Math.Sqrt(c.radius * c.radius - miss);
                if (t >= 0 && t < nearest)
                {
                    nearest = t;
                    hit.collider = c;
                }
            }
            return hit.collider != null;
        }

        // OnTriggerEnter / OnTriggerExit to both sides when a collider comes into or leaves a trigger.
        // A pair whose collider is no longer active is forgotten without a message.
        internal static void SendTriggerMessages()
        {
            // No Rigidbody is needed for these messages here, unlike Unity, which sends trigger
            // messages only when one side has a Rigidbody.
            List<SphereCollider> colliders = Active();
            overlapping.RemoveWhere(p => !colliders.Contains(p.Item1) || !colliders.Contains(p.Item2));
            foreach (SphereCollider trigger in colliders.Where(c => c.isTrigger))
            {
                foreach (SphereCollider other in colliders.Where(c => c != trigger && c.gameObject != trigger.gameObject))
                {
                    bool inside = Vector3.Distance(trigger.transform.position, other.transform.position) <= trigger.radius + other.radius;
                    var pair = (trigger, other);
                    if (inside && overlapping.Add(pair)) Tell(pair, "OnTriggerEnter");
                    else if (!inside && overlapping.Remove(pair)) Tell(pair, "OnTriggerExit");
                }
            }
        }

        private static void Tell((SphereCollider trigger, SphereCollider other) pair, string message)
        {
            foreach (MonoBehaviour b in pair.trigger.gameObject.components.OfType<MonoBehaviour>())
                Host.Send(b, message, pair.other);
            foreach (MonoBehaviour b in pair.other.gameObject.components.OfType<MonoBehaviour>())
                Host.Send(b, message, pair.trigger);
        }
    }
}
