/*
 * Serves 2D particle triggers in two steps. GetCollider2DPtr maps collider IDs to IntPtr collider
 * pointers, and ParticleBatchSphereCast2D hands those pointers, an index array and per-particle
 * data to a single native call for the whole batch. Each particle quantity arrives as separate X,
 * Y and Z buffers, with castResultPtr and anyOverlapPtr alongside, all as IntPtr converted to
 * void*. particleCount and colliderCount are the only lengths passed, and the cast is skipped when
 * either is zero.
 */
using System;
using System.Runtime.CompilerServices;
using Unity.Collections;
using Unity.Collections.LowLevel.Unsafe;
using UnityEngine.Bindings;

namespace UnityEngine
{
    [NativeHeader("Modules/Infinity/ScriptBindings/ParticleSystemTrigger2DBindings.h")]
    [StaticAccessor("Trigger2DBindings", StaticAccessorType.DoubleColon)]
    internal struct TriggerCast2D
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        private static extern unsafe void GetCollider2DPtr_Internal(void* colliderIDsPtr, void* collider2DsPtr, int colliderCount);

        internal static unsafe void GetCollider2DPtr(NativeArray<int> colliderIDs, NativeArray<IntPtr> collider2DsPtr, int colliderCount)
        {
            GetCollider2DPtr_Internal(NativeArrayUnsafeUtility.GetUnsafePtr(colliderIDs), NativeArrayUnsafeUtility.GetUnsafePtr(collider2DsPtr), colliderCount);
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        private static extern unsafe void ParticleBatchSphereCast2D_Internal_Injected(void* collidersPtr, void* collidersIndex, void* toPosXPtr, void* toPosYPtr, void* toPosZPtr, void* velXPtr, void* velYPtr, void* velZPtr, void* avelXPtr, void* avelYPtr, void* avelZPtr, void* sizeXPtr, void* sizeYPtr, void* sizeZPtr, void* sizeMulXPtr, void* sizeMulYPtr, void* sizeMulZPtr, void* castResultPtr, void* anyOverlapPtr, int particleCount, int colliderCount, float dt, float radiusScale, int hitmode, ref Matrix4x4 localToWorld);

        /// <summary>
        /// localToWorld is received by value, and a ref to this copy goes to the injected extern,
        /// so the caller's matrix stays as it was.
        /// </summary>
        [ThreadSafe]
        private static unsafe void ParticleBatchSphereCast2D_Internal(void* collidersPtr, void* collidersIndex, void* toPosXPtr, void* toPosYPtr, void* toPosZPtr, void* velXPtr, void* velYPtr, void* velZPtr, void* avelXPtr, void* avelYPtr, void* avelZPtr, void* sizeXPtr, void* sizeYPtr, void* sizeZPtr, void* sizeMulXPtr, void* sizeMulYPtr, void* sizeMulZPtr, void* castResultPtr, void* anyOverlapPtr, int particleCount, int colliderCount, float dt, float radiusScale, int hitmode, Matrix4x4 localToWorld)
        {
            ParticleBatchSphereCast2D_Internal_Injected(collidersPtr, collidersIndex, toPosXPtr, toPosYPtr, toPosZPtr, velXPtr, velYPtr, velZPtr, avelXPtr, avelYPtr, avelZPtr, sizeXPtr, sizeYPtr, sizeZPtr, sizeMulXPtr, sizeMulYPtr, sizeMulZPtr, castResultPtr, anyOverlapPtr, particleCount, colliderCount, dt, radiusScale, hitmode, ref localToWorld);
        }

        internal static unsafe void ParticleBatchSphereCast2D(NativeArray<IntPtr> collidersPtr, NativeArray<int> collidersIndex, IntPtr toPosXPtr, IntPtr toPosYPtr, IntPtr toPosZPtr, IntPtr velXPtr, IntPtr velYPtr, IntPtr velZPtr, IntPtr avelXPtr, IntPtr avelYPtr, IntPtr avelZPtr, IntPtr sizeXPtr, IntPtr sizeYPtr, IntPtr sizeZPtr, IntPtr sizeMulXPtr, IntPtr sizeMulYPtr, IntPtr sizeMulZPtr, IntPtr castResultPtr, IntPtr anyOverlapPtr, int particleCount, int colliderCount, float dt, float radiusScale, int hitmode, Matrix4x4 localToWorld)
        {
            // Zero particles or zero colliders return before any native call, so the buffers
            // behind castResultPtr and anyOverlapPtr keep their prior contents. For example,
            // particleCount 500 with colliderCount 0 does nothing. Negative counts are not caught
            // here.
            if (colliderCount == 0 || particleCount == 0)
            {
                return;
            }

            // Only the two NativeArrays go through GetUnsafePtr. The other buffers are already
            // addresses, and they are cast from IntPtr to void* without copying their contents.
            ParticleBatchSphereCast2D_Internal(NativeArrayUnsafeUtility.GetUnsafePtr(collidersPtr), NativeArrayUnsafeUtility.GetUnsafePtr(collidersIndex), (void*)toPosXPtr, (void*)toPosYPtr, (void*)toPosZPtr, (void*)velXPtr, (void*)velYPtr, (void*)velZPtr, (void*)avelXPtr, (void*)avelYPtr, (void*)avelZPtr, (void*)sizeXPtr, (void*)sizeYPtr, (void*)sizeZPtr, (void*)sizeMulXPtr, (void*)sizeMulYPtr, (void*)sizeMulZPtr, (void*)castResultPtr, (void*)anyOverlapPtr, particleCount, colliderCount, dt, radiusScale, hitmode, localToWorld);
        }
    }
}
