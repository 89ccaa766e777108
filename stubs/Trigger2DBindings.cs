// Stand-in for the engine's 2D particle trigger bindings (not rebuilt): answers from the PhysicsScene, on x and y.
using System;
using UnityEngine;

namespace EngineStandIn
{
    /// <summary>
    /// The engine's 2D particle trigger, bound to UnityEngine.TriggerCast2D.
    /// </summary>
    public static class Trigger2DBindings
    {
        public static unsafe void GetCollider2DPtr_Internal(void* colliderIDsPtr, void* collider2DsPtr, int colliderCount)
        {
            TriggerBindings.GetColliderPtr_Internal(colliderIDsPtr, collider2DsPtr, colliderCount);
        }

        /// <summary>
        /// For each particle, whether its circle (its position from toPos, placed by localToWorld; its radius from
        /// size times sizeMul times radiusScale) overlaps one of the first colliderCount colliders.
        /// </summary>
        public static unsafe void ParticleBatchSphereCast2D_Internal_Injected(void* collidersPtr, void* collidersIndex, void* toPosXPtr, void* toPosYPtr, void* toPosZPtr, void* velXPtr, void* velYPtr, void* velZPtr, void* avelXPtr, void* avelYPtr, void* avelZPtr, void* sizeXPtr, void* sizeYPtr, void* sizeZPtr, void* sizeMulXPtr, void* sizeMulYPtr, void* sizeMulZPtr, void* castResultPtr, void* anyOverlapPtr, int particleCount, int colliderCount, float dt, float radiusScale, int hitmode, ref Matrix4x4 localToWorld)
        {
            bool anyOverlap = false;
            for (int p = 0; p < particleCount; p++)
            {
                float x = ((float*)toPosXPtr)[p], y = ((float*)toPosYPtr)[p], z = ((float*)toPosZPtr)[p];
                float worldX = localToWorld.m00 * x + localToWorld.m01 * y + localToWorld.m02 * z + localToWorld.m03;
                float worldY = localToWorld.m10 * x + localToWorld.m11 * y + localToWorld.m12 * z + localToWorld.m13;
                float radius = ((float*)sizeXPtr)[p] * ((float*)sizeMulXPtr)[p] * radiusScale;
                bool overlap = false;
                for (int c = 0; c < colliderCount; c++)
                {
                    Bounds box = PhysicsScene.ByHandle(((IntPtr*)collidersPtr)[c]).Bounds;
                    float dx = Math.Max(Math.Abs(worldX - box.center.x) - box.extents.x, 0);
                    float dy = Math.Max(Math.Abs(worldY - box.center.y) - box.extents.y, 0);
                    overlap |= dx * dx + dy * dy <= radius * radius;
                }
                ((bool*)castResultPtr)[p] = overlap;
                anyOverlap |= overlap;
            }
            *(bool*)anyOverlapPtr = anyOverlap;
        }
    }
}
