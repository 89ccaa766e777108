/*
 * Wraps the native calls that 3D particle collision needs in static internal methods, each
 * forwarding to an InternalCall extern that the NativeHeader and StaticAccessor attributes bind to
 * CollisionBindings. GetHitsAABB and GetRaycastResultAndColliderForce both pass a
 * NativeArray<uint> of hits and a NativeArray<Bounds> of boxes as raw pointers. The first returns
 * an int, and the second takes a shapeCount and reports through ref outputs, including a rigid
 * body IntPtr of the type ApplyParticleForce accepts. The other methods send collision messages
 * and map instance IDs to a GameObject ID or a collider Component. The struct has no fields, so
 * calls share no managed state.
 */
using System;
using System.Runtime.CompilerServices;
using Unity.Collections;
using Unity.Collections.LowLevel.Unsafe;
using UnityEngine.Bindings;

namespace UnityEngine
{
    [NativeHeader("Modules/Infinity/ScriptBindings/ParticleSystemCollisionBindings.h")]
    [StaticAccessor("CollisionBindings", StaticAccessorType.DoubleColon)]
    internal struct CollisionCast
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        private static extern bool SupportRaycaster_Internal();

        internal static bool SupportRaycaster()
        {
            return SupportRaycaster_Internal();
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        [ThreadSafe]
        private static extern unsafe void GetRaycastResultAndColliderForce_Internal(in Vector3 to, in Vector3 from, in Vector3 direction, in Bounds rayBounds, float distance, float radius, void* hits, void* hitaabbs, int shapeCount, float timeScale, float colliderForce, bool multiplyColliderForceByCollisionAngle, bool multiplyColliderForceByParticleSpeed, bool multiplyColliderForceByParticleSize, ref bool hasHitCollider, ref Vector3 resultFrom, ref Vector3 resultDirection, ref Vector3 resultNormal, ref Vector3 resultIntersection, ref int colliderInstanceID, ref int rigidBodyOrColliderInstanceID, ref bool hasColliderForce, ref Vector3 impactForce, ref Vector3 forcePosition, void* rigidBody);

        internal static unsafe void GetRaycastResultAndColliderForce(
            in Vector3 to,
            in Vector3 from,
            in Vector3 direction,
            in Bounds rayBounds,
            float distance,
            float radius,
            NativeArray<uint> hits,
            NativeArray<Bounds> hitaabbs,
            int shapeCount,
            float timeScale,
            float colliderForce,
            bool multiplyColliderForceByCollisionAngle,
            bool multiplyColliderForceByParticleSpeed,
            bool multiplyColliderForceByParticleSize,
            ref bool hasHitCollider,
            ref Vector3 resultFrom,
            ref Vector3 resultDirection,
            ref Vector3 resultNormal,
            ref Vector3 resultIntersection,
            ref int colliderInstanceID,
            ref int rigidBodyOrColliderInstanceID,
            ref bool hasColliderForce,
            ref Vector3 impactForce,
            ref Vector3 forcePosition,
            System.IntPtr* rigidBody)
        {
            // An infinite or NaN timeScale returns before native code runs, so every ref output
            // keeps the caller's value. For example, timeScale = 1f / 0f leaves hasHitCollider and
            // hasColliderForce exactly as passed in, so callers should set them beforehand.
            if (float.IsInfinity(timeScale) || float.IsNaN(timeScale)) return;
            // GetUnsafePtr hands over the raw buffers of hits and hitaabbs without their lengths,
            // so shapeCount is the only size the native side receives for them.
            GetRaycastResultAndColliderForce_Internal(in to, in from, in direction, in rayBounds, distance, radius, NativeArrayUnsafeUtility.GetUnsafePtr(hits), NativeArrayUnsafeUtility.GetUnsafePtr(hitaabbs), shapeCount, timeScale, colliderForce, multiplyColliderForceByCollisionAngle, multiplyColliderForceByParticleSpeed, multiplyColliderForceByParticleSize, ref hasHitCollider, ref resultFrom, ref resultDirection, ref resultNormal, ref resultIntersection, ref colliderInstanceID, ref rigidBodyOrColliderInstanceID, ref hasColliderForce, ref impactForce, ref forcePosition, rigidBody);
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        private static extern unsafe int GetHitsAABB_Internal_Injected(int physicsSceneHandle, in Bounds bounds, int maxCollisionShapes, void* hits, void* hitaabbs, ref LayerMask collidesWith, bool collidesWithDynamic);

        /// <summary>
        /// collidesWith arrives by value, and a ref to this local copy goes to the injected extern,
        /// so nothing done through that reference reaches the caller's LayerMask.
        /// </summary>
        [ThreadSafe]
        private static unsafe int GetHitsAABB_Internal(int physicsSceneHandle, in Bounds bounds, int maxCollisionShapes, void* hits, void* hitaabbs, LayerMask collidesWith, bool collidesWithDynamic)
        {
            return GetHitsAABB_Internal_Injected(physicsSceneHandle, in bounds, maxCollisionShapes, hits, hitaabbs, ref collidesWith, collidesWithDynamic);
        }

        /// <summary>
        /// Returns the native int as is. The hits and hitaabbs buffers cross as bare pointers, and
        /// maxCollisionShapes is the only bound passed with them.
        /// </summary>
        internal static unsafe int GetHitsAABB(int physicsSceneHandle, in Bounds bounds, int maxCollisionShapes, NativeArray<uint> hits, NativeArray<Bounds> hitaabbs, LayerMask collidesWith, bool collidesWithDynamic)
        {
            return GetHitsAABB_Internal(physicsSceneHandle, in bounds, maxCollisionShapes, NativeArrayUnsafeUtility.GetUnsafePtr(hits), NativeArrayUnsafeUtility.GetUnsafePtr(hitaabbs), collidesWith, collidesWithDynamic);
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        private static extern unsafe void SendCollisionMessage_Internal(GameObject particleSystem, void* eventIDs, int eventIDsCount);

        /// <summary>
        /// Unlike the raycast and AABB query, this call and the instance-ID lookups below carry no
        /// [ThreadSafe] mark. eventIDs is untyped, and its count travels separately as
        /// eventIDsCount.
        /// </summary>
        internal static unsafe void SendCollisionMessage(GameObject particleSystem, void* eventIDs, int eventIDsCount)
        {
            SendCollisionMessage_Internal(particleSystem, eventIDs, eventIDsCount);
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        private static extern int GetGameObjectIDFromInstanceID_Internal(int rigidBodyOrColliderInstanceID);

        internal static int GetGameObjectIDFromInstanceID(int rigidBodyOrColliderInstanceID)
        {
            return GetGameObjectIDFromInstanceID_Internal(rigidBodyOrColliderInstanceID);
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        private static extern Component InstanceIDToColliderComponent_Internal(int colliderInstanceID);

        internal static Component InstanceIDToColliderComponent(int colliderInstanceID)
        {
            return InstanceIDToColliderComponent_Internal(colliderInstanceID);
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        private static extern unsafe void ApplyParticleForce_Internal(void* rigidBody, in Vector3 impactForce, in Vector3 forcePosition);

        /// <summary>
        /// The IntPtr is converted to void* without touching what it points to, matching the IntPtr
        /// type of the rigidBody output above.
        /// </summary>
        internal static unsafe void ApplyParticleForce(System.IntPtr rigidBody, in Vector3 impactForce, in Vector3 forcePosition)
        {
            ApplyParticleForce_Internal((void*)rigidBody, in impactForce, in forcePosition);
        }
    }
}
