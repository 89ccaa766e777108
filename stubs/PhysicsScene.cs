// Stand-in for the physics engine behind the Infinity particle system (not rebuilt): a plain scene of axis-aligned
// boxes that a test adds. CollisionBindings, Collision2DBindings, TriggerBindings and Trigger2DBindings answer from it
// and from their arguments; 2D calls use the boxes' x and y.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace EngineStandIn
{
    /// <summary>
    /// A box collider in the scene.
    /// </summary>
    public class Box
    {
        /// <summary>
        /// The collider, whose instance id is the box's id, and its GameObject.
        /// </summary>
        public Component Collider;
        public GameObject GameObject;

        /// <summary>
        /// The rigidbody attached to the box, if any, and the sum of the forces applied to it.
        /// </summary>
        public Component Rigidbody;
        public Vector3 Force;

        public Bounds Bounds;
        public int Layer;
        public bool Dynamic;
        public bool Active = true;
    }

    /// <summary>
    /// The scene: its boxes, and the collision messages sent to GameObjects.
    /// </summary>
    public static class PhysicsScene
    {
        public static readonly List<Box> Boxes = new List<Box>();
        public static readonly Dictionary<GameObject, List<int>> CollisionMessages = new Dictionary<GameObject, List<int>>();

        internal static Box Find(int instanceID)
        {
            return Boxes.Find(box => box.Collider.GetInstanceID() == instanceID || (box.Rigidbody != null && box.Rigidbody.GetInstanceID() == instanceID));
        }

        internal static IntPtr Handle(Box box)
        {
            return (IntPtr)(Boxes.IndexOf(box) + 1);
        }

        internal static Box ByHandle(IntPtr handle)
        {
            return handle == IntPtr.Zero ? null : Boxes[(int)handle - 1];
        }

        internal static float Axis(Vector3 v, int axis)
        {
            return axis == 0 ? v.x : axis == 1 ? v.y : v.z;
        }

        internal static Bounds FromMinMax(float minX, float minY, float maxX, float maxY)
        {
            return new Bounds(new Vector3((minX + maxX) / 2, (minY + maxY) / 2, 0), new Vector3(maxX - minX, maxY - minY, 0));
        }

        internal static bool Overlaps(Bounds a, Bounds b, int dimensions)
        {
            for (int i = 0; i < dimensions; i++)
            {
                if (Math.Abs(Axis(a.center, i) - Axis(b.center, i)) > Axis(a.extents, i) + Axis(b.extents, i))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// The boxes that overlap the query box, whose layer is in the mask, dynamic ones only when asked for.
        /// </summary>
        internal static IEnumerable<Box> Query(Bounds bounds, int dimensions, LayerMask mask, bool withDynamic, int max)
        {
            return Boxes.Where(box => Overlaps(box.Bounds, bounds, dimensions) && (mask.value & (1 << box.Layer)) != 0 && (withDynamic || !box.Dynamic)).Take(max);
        }

        /// <summary>
        /// Whether the path from `from` to `to` touches the box widened by radius; enter is where along the path
        /// (0 to 1, below 0 when it starts inside) it enters, through the face across axis.
        /// </summary>
        internal static bool Touches(Vector3 from, Vector3 to, float radius, Bounds box, int dimensions, out float enter, out int axis)
        {
            float exit = float.PositiveInfinity;
            enter = float.NegativeInfinity;
            axis = -1;
            for (int i = 0; i < dimensions; i++)
            {
                float origin = Axis(from, i), delta = Axis(to, i) - origin;
                float low = Axis(box.center, i) - Axis(box.extents, i) - radius, high = Axis(box.center, i) + Axis(box.extents, i) + radius;
                if (delta == 0)
                {
                    if (origin < low || origin > high)
                        return false;
                    continue;
                }
                float t0 = (low - origin) / delta, t1 = (high - origin) / delta;
                if (t0 > t1)
                {
                    float swap = t0;
                    t0 = t1;
                    t1 = swap;
                }
                if (t0 > enter)
                {
                    enter = t0;
                    axis = i;
                }
                exit = Math.Min(exit, t1);
            }
            return enter <= exit && exit >= 0 && enter <= 1;
        }

        /// <summary>
        /// The answer to both GetRaycastResultAndColliderForce calls: the first of the hit boxes, given by id and
        /// bounds, that the particle's path enters.
        /// </summary>
        internal static unsafe void Raycast(Vector3 to, Vector3 from, float radius, IEnumerable<KeyValuePair<int, Bounds>> hits, int dimensions, float colliderForce, ref bool hasHitCollider, ref Vector3 resultFrom, ref Vector3 resultDirection, ref Vector3 resultNormal, ref Vector3 resultIntersection, ref int colliderInstanceID, ref int rigidBodyOrColliderInstanceID, ref bool hasColliderForce, ref Vector3 impactForce, ref Vector3 forcePosition, void* rigidBody)
        {
            float first = float.PositiveInfinity;
            int firstAxis = -1;
            hasHitCollider = false;
            foreach (KeyValuePair<int, Bounds> hit in hits)
            {
                if (Touches(from, to, radius, hit.Value, dimensions, out float enter, out int axis) && enter >= 0 && enter < first)
                {
                    first = enter;
                    firstAxis = axis;
                    colliderInstanceID = hit.Key;
                    hasHitCollider = true;
                }
            }
            if (!hasHitCollider)
                return;
            var direction = new Vector3(to.x - from.x, to.y - from.y, to.z - from.z);
            resultFrom = from;
            resultDirection = direction;
            resultIntersection = new Vector3(from.x + direction.x * first, from.y + direction.y * first, from.z + direction.z * first);
            float side = Axis(direction, firstAxis) > 0 ? -1 : 1;
            resultNormal = new Vector3(firstAxis == 0 ? side : 0, firstAxis == 1 ? side : 0, firstAxis == 2 ? side : 0);
            Box box = Find(colliderInstanceID);
            rigidBodyOrColliderInstanceID = box != null && box.Rigidbody != null ? box.Rigidbody.GetInstanceID() : colliderInstanceID;
            hasColliderForce = colliderForce > 0 && box != null && box.Rigidbody != null;
            if (!hasColliderForce)
                return;
            impactForce = new Vector3(direction.x * colliderForce, direction.y * colliderForce, direction.z * colliderForce);
            forcePosition = resultIntersection;
            *(IntPtr*)rigidBody = Handle(box);
        }

        internal static void ApplyForce(IntPtr rigidBody, Vector3 impactForce)
        {
            Box box = ByHandle(rigidBody);
            box.Force = new Vector3(box.Force.x + impactForce.x, box.Force.y + impactForce.y, box.Force.z + impactForce.z);
        }
    }
}
