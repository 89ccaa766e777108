/*
 * Bridges 3D particle trigger handling to native physics in three steps whose types chain.
 * GetColliderPtr maps collider instance IDs to IntPtr collider pointers. GetShapeActorPtr takes
 * those pointers along with parallel shape, actor and active-flag arrays. ParticleSphereSweep then
 * tests one shape and actor pair against a swept sphere. Every array crosses as a raw pointer, and
 * colliderCount is the only length given.
 */
using System;
using System.Runtime.CompilerServices;
using Unity.Collections;
using Unity.Collections.LowLevel.Unsafe;
using UnityEngine.Bindings;

namespace UnityEngine
{
    [NativeHeader("Modules/Infinity/ScriptBindings/ParticleSystemTriggerBindings.h")]
    [StaticAccessor("TriggerBindings", StaticAccessorType.DoubleColon)]
    internal struct TriggerCast
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        private static extern unsafe void GetColliderPtr_Internal(void* colliderIDsPtr, void* colliderPtrs, int colliderCount);

        internal static unsafe void GetColliderPtr(NativeArray<int> colliderIDsPtr, NativeArray<System.IntPtr> colliderPtrs, int colliderCount)
        {
            GetColliderPtr_Internal(NativeArrayUnsafeUtility.GetUnsafePtr(colliderIDsPtr), NativeArrayUnsafeUtility.GetUnsafePtr(colliderPtrs), colliderCount);
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        private static extern unsafe void GetShapeActorPtr_Internal(void* colliderPtrs, void* colliderShapes, void* colliderActors, void* colliderIsActive, int colliderCount);

        internal static unsafe void GetShapeActorPtr(NativeArray<System.IntPtr> colliderPtrs, NativeArray<System.IntPtr> colliderShapes, NativeArray<System.IntPtr> colliderActors, NativeArray<bool> colliderIsActive, int colliderCount)
        {
            GetShapeActorPtr_Internal(NativeArrayUnsafeUtility.GetUnsafePtr(colliderPtrs), NativeArrayUnsafeUtility.GetUnsafePtr(colliderShapes), NativeArrayUnsafeUtility.GetUnsafePtr(colliderActors), NativeArrayUnsafeUtility.GetUnsafePtr(colliderIsActive), colliderCount);
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        [ThreadSafe]
        private static extern unsafe bool ParticleSphereSweep_Internel(void* colliderShape, void* colliderActor, in Vector3 fromPos, in Vector3 direction, in float distance, in float radius);

        /// <summary>
        /// Only this step is marked [ThreadSafe]. distance and radius are in parameters, passed by
        /// read-only reference, and the bool result comes straight from native code.
        /// </summary>
        internal static unsafe bool ParticleSphereSweep(System.IntPtr colliderShape, System.IntPtr colliderActor, in Vector3 fromPos, in Vector3 direction, in float distance, in float radius)
        {
            return ParticleSphereSweep_Internel((void*)colliderShape, (void*)colliderActor, in fromPos, in direction, in distance, in radius);
        }
    }
}
