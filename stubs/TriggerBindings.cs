// Stand-in for the engine's 3D particle trigger bindings (not rebuilt): answers from the PhysicsScene.
using System;
using UnityEngine;

namespace EngineStandIn
{
    /// <summary>
    /// The engine's 3D particle trigger, bound to UnityEngine.TriggerCast.
    /// </summary>
    public static class TriggerBindings
    {
        public static unsafe void GetColliderPtr_Internal(void* colliderIDsPtr, void* colliderPtrs, int colliderCount)
        {
            for (int i = 0; i < colliderCount; i++)
            {
                int id = ((int*)colliderIDsPtr)[i];
                Box box = PhysicsScene.Boxes.Find(b => b.Collider.GetInstanceID() == id);
                ((IntPtr*)colliderPtrs)[i] = box == null ? IntPtr.Zero : PhysicsScene.Handle(box);
            }
        }

        public static unsafe void GetShapeActorPtr_Internal(void* colliderPtrs, void* colliderShapes, void* colliderActors, void* colliderIsActive, int colliderCount)
        {
            for (int i = 0; i < colliderCount; i++)
            {
                IntPtr collider = ((IntPtr*)colliderPtrs)[i];
                ((IntPtr*)colliderShapes)[i] = collider;
                ((IntPtr*)colliderActors)[i] = collider;
                ((bool*)colliderIsActive)[i] = collider != IntPtr.Zero && PhysicsScene.ByHandle(collider).Active;
            }
        }

        public static unsafe bool ParticleSphereSweep_Internel(void* colliderShape, void* colliderActor, in Vector3 fromPos, in Vector3 direction, in float distance, in float radius)
        {
            float scale = distance / (float)Math.Sqrt(direction.x * direction.x + direction.y * direction.y + direction.z * direction.z);
            var to = new Vector3(fromPos.x + direction.x * scale, fromPos.y + direction.y * scale, fromPos.z + direction.z * scale);
            return PhysicsScene.Touches(fromPos, to, radius, PhysicsScene.ByHandle((IntPtr)colliderShape).Bounds, 3, out float _, out int _);
        }
    }
}
