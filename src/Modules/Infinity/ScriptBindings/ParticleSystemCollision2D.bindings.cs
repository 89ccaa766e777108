/*
 * Wraps native 2D particle collision calls in static internal forwarders bound to
 * Collision2DBindings. Unlike the 3D struct, boxes go across as four floats (lower and upper X and
 * Y), and every hit buffer is a raw void* supplied by the caller rather than a NativeArray.
 * GetHits takes a hits buffer and returns an int, and PerPageAABBIntersectAny tests a page box
 * against hitCount entries of a hit buffer. GetRaycastResultAndColliderForce reads a hit buffer
 * with hitCount and candidateFixtureContacts and reports through ref outputs, including a rigid
 * body IntPtr of the type ApplyParticleForce accepts.
 */
using System;
using System.Runtime.CompilerServices;
using Unity.Collections;
using Unity.Collections.LowLevel.Unsafe;
using UnityEngine.Bindings;

namespace UnityEngine
{
    [NativeHeader("Modules/Infinity/ScriptBindings/ParticleSystemCollision2DBindings.h")]
    [StaticAccessor("Collision2DBindings", StaticAccessorType.DoubleColon)]
    internal struct CollisionCast2D
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        private static extern bool SupportRaycaster2D_Internal();

        internal static bool SupportRaycaster2D()
        {
            return SupportRaycaster2D_Internal();
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        private static extern unsafe int GetHits_Internal_Injected(int physicsSceneHandle2D, float batchLowerBoundX, float batchLowerBoundY, float batchUpperBoundX, float batchUpperBoundY, int maxCollisionShapes, void* hits, ref LayerMask collidesWith, bool collidesWithDynamic, int sizeofFixtureProxy);

        /// <summary>
        /// collidesWith is copied on entry, and only that copy is passed by ref to the extern, so
        /// the caller's LayerMask is never changed by this call.
        /// </summary>
        [ThreadSafe]
        private static unsafe int GetHits_Internal(int physicsSceneHandle2D, float batchLowerBoundX, float batchLowerBoundY, float batchUpperBoundX, float batchUpperBoundY, int maxCollisionShapes, void* hits, LayerMask collidesWith, bool collidesWithDynamic, int sizeofFixtureProxy)
        {
            return GetHits_Internal_Injected(physicsSceneHandle2D, batchLowerBoundX, batchLowerBoundY, batchUpperBoundX, batchUpperBoundY, maxCollisionShapes, hits, ref collidesWith, collidesWithDynamic, sizeofFixtureProxy);
        }

        /// <summary>
        /// hits is untyped, so the only size information crossing the call is maxCollisionShapes
        /// and sizeofFixtureProxy, both passed through unchanged.
        /// </summary>
        internal static unsafe int GetHits(int physicsSceneHandle2D, float batchLowerBoundX, float batchLowerBoundY, float batchUpperBoundX, float batchUpperBoundY, int maxCollisionShapes, void* hits, LayerMask collidesWith, bool collidesWithDynamic, int sizeofFixtureProxy)
        {
            return GetHits_Internal(physicsSceneHandle2D, batchLowerBoundX, batchLowerBoundY, batchUpperBoundX, batchUpperBoundY, maxCollisionShapes, hits, collidesWith, collidesWithDynamic, sizeofFixtureProxy);
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        [ThreadSafe]
        private static extern unsafe bool PerPageAABBIntersectAny_Internal(float pageLowerBoundX, float pageLowerBoundY, float pageUpperBoundX, float pageUpperBoundY, void* hits, int hitCount);

        /// <summary>
        /// Takes the page bounds as lower and upper X and Y floats plus the hit buffer and its
        /// count, and returns the native bool directly.
        /// </summary>
        internal static unsafe bool PerPageAABBIntersectAny(float pageLowerBoundX, float pageLowerBoundY, float pageUpperBoundX, float pageUpperBoundY, void* hits, int hitCount)
        {
            return PerPageAABBIntersectAny_Internal(pageLowerBoundX, pageLowerBoundY, pageUpperBoundX, pageUpperBoundY, hits, hitCount);
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        [ThreadSafe]
        private static extern unsafe void GetRaycastResultAndColliderForce_Internal(in Vector3 to, in Vector3 from, float radius, float timeScale, void* hit, int hitCount, void* candidateFixtureContacts, float colliderForce, bool multiplyColliderForceByCollisionAngle, bool multiplyColliderForceByParticleSpeed, bool multiplyColliderForceByParticleSize, ref bool hasHitCollider, ref Vector3 resultFrom, ref Vector3 resultDirection, ref Vector3 resultNormal, ref Vector3 resultIntersection, ref int colliderInstanceID, ref int rigidBodyOrColliderInstanceID, ref bool hasColliderForce, ref Vector3 impactForce, ref Vector3 forcePosition, void* rigidBody);

        internal static unsafe void GetRaycastResultAndColliderForce(
            in Vector3 to,
            in Vector3 from,
            float radius,
            float timeScale,
            void* hit,
            int hitCount,
            void* candidateFixtureContacts,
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
            // This is the same guard as on the 3D path. An infinite or NaN timeScale returns
            // before native code runs, leaving hasHitCollider, the result vectors and the
            // rigidBody slot as the caller set them. A finite value such as 0.02f goes through.
            if (float.IsInfinity(timeScale) || float.IsNaN(timeScale)) return;
            GetRaycastResultAndColliderForce_Internal(in to, in from, radius, timeScale, hit, hitCount, candidateFixtureContacts, colliderForce, multiplyColliderForceByCollisionAngle, multiplyColliderForceByParticleSpeed, multiplyColliderForceByParticleSize, ref hasHitCollider, ref resultFrom, ref resultDirection, ref resultNormal, ref resultIntersection, ref colliderInstanceID, ref rigidBodyOrColliderInstanceID, ref hasColliderForce, ref impactForce, ref forcePosition, rigidBody);
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        private static extern unsafe void ApplyParticleForce_Internal(void* rigidBody, in Vector3 impactForce, in Vector3 forcePosition);

        /// <summary>
        /// Casts the IntPtr to void* without dereferencing it, so it takes the same IntPtr type as
        /// the rigidBody parameter of GetRaycastResultAndColliderForce.
        /// </summary>
        internal static unsafe void ApplyParticleForce(System.IntPtr rigidBody, in Vector3 impactForce, in Vector3 forcePosition)
        {
            ApplyParticleForce_Internal((void*)rigidBody, in impactForce, in forcePosition);
        }
    }
}
