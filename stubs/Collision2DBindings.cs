// Stand-in for the engine's 2D particle collision bindings (not rebuilt): answers from the PhysicsScene, on x and y.
using System.Collections.Generic;
using UnityEngine;

namespace EngineStandIn
{
    /// <summary>
    /// A fixture proxy that GetHits writes: a collider's box and its instance id.
    /// </summary>
    public struct FixtureProxy
    {
        public float LowerBoundX, LowerBoundY, UpperBoundX, UpperBoundY;
        public int ColliderInstanceID;

        internal Bounds Bounds
        {
            get { return PhysicsScene.FromMinMax(LowerBoundX, LowerBoundY, UpperBoundX, UpperBoundY); }
        }
    }

    /// <summary>
    /// The engine's 2D particle collision, bound to UnityEngine.CollisionCast2D.
    /// </summary>
    public static class Collision2DBindings
    {
        public static bool SupportRaycaster2D_Internal()
        {
            return true;
        }

        /// <summary>
        /// physicsSceneHandle2D is ignored in this stub: every call queries the one static
        /// PhysicsScene, whereas Unity queries the 2D physics scene that the handle names.
        /// </summary>
        public static unsafe int GetHits_Internal_Injected(int physicsSceneHandle2D, float batchLowerBoundX, float batchLowerBoundY, float batchUpperBoundX, float batchUpperBoundY, int maxCollisionShapes, void* hits, ref LayerMask collidesWith, bool collidesWithDynamic, int sizeofFixtureProxy)
        {
            int count = 0;
            Bounds batch = PhysicsScene.FromMinMax(batchLowerBoundX, batchLowerBoundY, batchUpperBoundX, batchUpperBoundY);
            foreach (Box box in PhysicsScene.Query(batch, 2, collidesWith, collidesWithDynamic, maxCollisionShapes))
            {
                Bounds b = box.Bounds;
                *(FixtureProxy*)((byte*)hits + count * sizeofFixtureProxy) = new FixtureProxy
                {
                    LowerBoundX = b.center.x - b.extents.x,
                    LowerBoundY = b.center.y - b.extents.y,
                    UpperBoundX = b.center.x + b.extents.x,
                    UpperBoundY = b.center.y + b.extents.y,
                    ColliderInstanceID = box.Collider.GetInstanceID(),
                };
                count++;
            }
            return count;
        }

        public static unsafe bool PerPageAABBIntersectAny_Internal(float pageLowerBoundX, float pageLowerBoundY, float pageUpperBoundX, float pageUpperBoundY, void* hits, int hitCount)
        {
            Bounds page = PhysicsScene.FromMinMax(pageLowerBoundX, pageLowerBoundY, pageUpperBoundX, pageUpperBoundY);
            for (int i = 0; i < hitCount; i++)
            {
                if (PhysicsScene.Overlaps(((FixtureProxy*)hits)[i].Bounds, page, 2))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The three multiplyColliderForceBy flags are not passed on, so in this stub the force
        /// ignores collision angle, particle speed and particle size, all of which Unity's
        /// collision module takes into account when those options are on.
        /// </summary>
        public static unsafe void GetRaycastResultAndColliderForce_Internal(in Vector3 to, in Vector3 from, float radius, float timeScale, void* hit, int hitCount, void* candidateFixtureContacts, float colliderForce, bool multiplyColliderForceByCollisionAngle, bool multiplyColliderForceByParticleSpeed, bool multiplyColliderForceByParticleSize, ref bool hasHitCollider, ref Vector3 resultFrom, ref Vector3 resultDirection, ref Vector3 resultNormal, ref Vector3 resultIntersection, ref int colliderInstanceID, ref int rigidBodyOrColliderInstanceID, ref bool hasColliderForce, ref Vector3 impactForce, ref Vector3 forcePosition, void* rigidBody)
        {
            var candidates = new List<KeyValuePair<int, Bounds>>();
            for (int i = 0; i < hitCount; i++)
                candidates.Add(new KeyValuePair<int, Bounds>(((FixtureProxy*)hit)[i].ColliderInstanceID, ((FixtureProxy*)hit)[i].Bounds));
            PhysicsScene.Raycast(to, from, radius, candidates, 2, colliderForce, ref hasHitCollider, ref resultFrom, ref resultDirection, ref resultNormal, ref resultIntersection, ref colliderInstanceID, ref rigidBodyOrColliderInstanceID, ref hasColliderForce, ref impactForce, ref forcePosition, rigidBody);
        }

        public static unsafe void ApplyParticleForce_Internal(void* rigidBody, in Vector3 impactForce, in Vector3 forcePosition)
        {
            PhysicsScene.ApplyForce((System.IntPtr)rigidBody, impactForce);
        }
    }
}
