// Stand-in for the engine's 3D particle collision bindings (not rebuilt): answers from the PhysicsScene.
using System.Collections.Generic;
using UnityEngine;

namespace EngineStandIn
{
    /// <summary>
    /// The engine's 3D particle collision, bound to UnityEngine.CollisionCast.
    /// </summary>
    public static class CollisionBindings
    {
        public static bool SupportRaycaster_Internal()
        {
            return true;
        }

        public static unsafe void GetRaycastResultAndColliderForce_Internal(in Vector3 to, in Vector3 from, in Vector3 direction, in Bounds rayBounds, float distance, float radius, void* hits, void* hitaabbs, int shapeCount, float timeScale, float colliderForce, bool multiplyColliderForceByCollisionAngle, bool multiplyColliderForceByParticleSpeed, bool multiplyColliderForceByParticleSize, ref bool hasHitCollider, ref Vector3 resultFrom, ref Vector3 resultDirection, ref Vector3 resultNormal, ref Vector3 resultIntersection, ref int colliderInstanceID, ref int rigidBodyOrColliderInstanceID, ref bool hasColliderForce, ref Vector3 impactForce, ref Vector3 forcePosition, void* rigidBody)
        {
            var candidates = new List<KeyValuePair<int, Bounds>>();
            for (int i = 0; i < shapeCount; i++)
                candidates.Add(new KeyValuePair<int, Bounds>((int)((uint*)hits)[i], ((Bounds*)hitaabbs)[i]));
            PhysicsScene.Raycast(to, from, radius, candidates, 3, colliderForce, ref hasHitCollider, ref resultFrom, ref resultDirection, ref resultNormal, ref resultIntersection, ref colliderInstanceID, ref rigidBodyOrColliderInstanceID, ref hasColliderForce, ref impactForce, ref forcePosition, rigidBody);
        }

        /// <summary>
        /// physicsSceneHandle is ignored in this stub: every call queries the one static
        /// PhysicsScene, whereas Unity queries the physics scene that the handle names.
        /// </summary>
        public static unsafe int GetHitsAABB_Internal_Injected(int physicsSceneHandle, in Bounds bounds, int maxCollisionShapes, void* hits, void* hitaabbs, ref LayerMask collidesWith, bool collidesWithDynamic)
        {
            int count = 0;
            foreach (Box box in PhysicsScene.Query(bounds, 3, collidesWith, collidesWithDynamic, maxCollisionShapes))
            {
                ((uint*)hits)[count] = (uint)box.Collider.GetInstanceID();
                ((Bounds*)hitaabbs)[count] = box.Bounds;
                count++;
            }
            return count;
        }

        /// <summary>
        /// In this stub the event IDs are only appended to PhysicsScene.CollisionMessages under the
        /// particle system's GameObject, and no script receives the OnParticleCollision call that
        /// Unity makes.
        /// </summary>
        public static unsafe void SendCollisionMessage_Internal(GameObject particleSystem, void* eventIDs, int eventIDsCount)
        {
            if (!PhysicsScene.CollisionMessages.TryGetValue(particleSystem, out List<int> messages))
                PhysicsScene.CollisionMessages[particleSystem] = messages = new List<int>();
            for (int i = 0; i < eventIDsCount; i++)
                messages.Add(((int*)eventIDs)[i]);
        }

        public static int GetGameObjectIDFromInstanceID_Internal(int rigidBodyOrColliderInstanceID)
        {
            Box box = PhysicsScene.Find(rigidBodyOrColliderInstanceID);
            return box == null ? 0 : box.GameObject.GetInstanceID();
        }

        public static Component InstanceIDToColliderComponent_Internal(int colliderInstanceID)
        {
            return PhysicsScene.Find(colliderInstanceID)?.Collider;
        }

        public static unsafe void ApplyParticleForce_Internal(void* rigidBody, in Vector3 impactForce, in Vector3 forcePosition)
        {
            PhysicsScene.ApplyForce((System.IntPtr)rigidBody, impactForce);
        }
    }
}
