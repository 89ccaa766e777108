/*
 * Drives the particle collision, trigger and texture bindings through their UnityEngine entry
 * points against the boxes in PhysicsScene, and checks the values each call writes back. xUnit
 * builds a fresh instance for each test, and the constructor calls Binder.Bind and refills the
 * shared static scene with a wall and a crate, so their handles are 1 and 2. The raycast helpers
 * keep each call's out values in fields, so the shared assertions and the force calls can read
 * them after the call.
 */
using System;
using System.Collections.Generic;
using EngineStandIn;
using Unity.Collections;
using Unity.Collections.LowLevel.Unsafe;
using Xunit;

namespace UnityEngine.Tests
{
    public unsafe class EngineTests
    {
        /// <summary>
        /// Wall: x 4 to 6, y and z −5 to 5, on layer 0, static, active and with a rigidbody, so
        /// raycasts hit it and it can take force.
        /// </summary>
        readonly Box m_Wall = new Box { Collider = new Component(), GameObject = new GameObject(), Rigidbody = new Component(), Bounds = new Bounds(new Vector3(5, 0, 0), new Vector3(2, 10, 10)) };
        /// <summary>
        /// Crate: x and z −1 to 1, y 4 to 6, on layer 1, dynamic, inactive and without a rigidbody;
        /// layer masks and the active check tell it apart from the wall.
        /// </summary>
        readonly Box m_Crate = new Box { Collider = new Component(), GameObject = new GameObject(), Bounds = new Bounds(new Vector3(0, 5, 0), new Vector3(2, 2, 2)), Layer = 1, Dynamic = true, Active = false };

        /// <summary>
        /// Out values of the last raycast, read by AssertWallHitWithForce and passed on to
        /// ApplyParticleForce.
        /// </summary>
        bool m_HasHitCollider, m_HasColliderForce;
        Vector3 m_ResultFrom, m_ResultDirection, m_ResultNormal, m_ResultIntersection, m_ImpactForce, m_ForcePosition;
        int m_ColliderInstanceID, m_RigidBodyOrColliderInstanceID;
        IntPtr m_RigidBody;

        public EngineTests()
        {
            Binder.Bind();
            // PhysicsScene is static and shared by every test, so it is emptied first; the wall is
            // added first, so its handle (list index plus one) is 1 and the crate's is 2.
            PhysicsScene.Boxes.Clear();
            PhysicsScene.Boxes.Add(m_Wall);
            PhysicsScene.Boxes.Add(m_Crate);
        }

        /// <summary>
        /// Copies the values into a new NativeArray of the same length, for the bindings that take
        /// native buffers.
        /// </summary>
        static NativeArray<T> Native<T>(params T[] values) where T : unmanaged
        {
            var array = new NativeArray<T>(values.Length);
            for (int i = 0; i < values.Length; i++)
                array[i] = values[i];
            return array;
        }

        /// <summary>
        /// Raw address of the array's data, for the TriggerCast2D parameters typed as IntPtr.
        /// </summary>
        static IntPtr Ptr<T>(NativeArray<T> array) where T : unmanaged
        {
            return (IntPtr)NativeArrayUnsafeUtility.GetUnsafePtr(array);
        }

        /// <summary>
        /// Casts from (0,0,0) to (10,0,0), straight through the wall's x range, against the given
        /// candidate hits and with the given time scale.
        /// </summary>
        void Raycast3D(NativeArray<uint> hits, NativeArray<Bounds> aabbs, int count, float timeScale)
        {
            var from = new Vector3(0, 0, 0);
            var to = new Vector3(10, 0, 0);
            // The rigidbody handle is written through a pointer, and a field of this class could
            // only be addressed inside a fixed block, so a local is used and copied afterwards; it
            // starts at zero, so a call that writes nothing leaves zero.
            IntPtr rigidBody = IntPtr.Zero;
            CollisionCast.GetRaycastResultAndColliderForce(to, from, new Vector3(1, 0, 0), new Bounds(), 10, 0.5f, hits, aabbs, count, timeScale, 2, false, false, false, ref m_HasHitCollider, ref m_ResultFrom, ref m_ResultDirection, ref m_ResultNormal, ref m_ResultIntersection, ref m_ColliderInstanceID, ref m_RigidBodyOrColliderInstanceID, ref m_HasColliderForce, ref m_ImpactForce, ref m_ForcePosition, &rigidBody);
            m_RigidBody = rigidBody;
        }

        /// <summary>
        /// Same path as Raycast3D, with the candidates given as fixture proxies, which the caller
        /// must keep pinned during the call.
        /// </summary>
        void Raycast2D(FixtureProxy* hits, int count, float timeScale)
        {
            IntPtr rigidBody = IntPtr.Zero;
            CollisionCast2D.GetRaycastResultAndColliderForce(new Vector3(10, 0, 0), new Vector3(0, 0, 0), 0.5f, timeScale, hits, count, null, 2, false, false, false, ref m_HasHitCollider, ref m_ResultFrom, ref m_ResultDirection, ref m_ResultNormal, ref m_ResultIntersection, ref m_ColliderInstanceID, ref m_RigidBodyOrColliderInstanceID, ref m_HasColliderForce, ref m_ImpactForce, ref m_ForcePosition, &rigidBody);
            m_RigidBody = rigidBody;
        }

        /// <summary>
        /// The expected values are what PhysicsScene.Raycast gives on that path with radius 0.5 and
        /// collider force 2. The wall's near face at x = 4, widened to 3.5, is reached at 3.5 / 10
        /// = 0.35, so the hit is at (3.5,0,0). The path runs along +x, so the normal is (−1,0,0).
        /// The wall has a rigidbody, so its id is reported, and the force is (10,0,0) × 2 =
        /// (20,0,0) at the hit, with handle 1.
        /// </summary>
        void AssertWallHitWithForce()
        {
            Assert.True(m_HasHitCollider);
            Assert.Equal(new Vector3(3.5f, 0, 0), m_ResultIntersection);
            Assert.Equal(new Vector3(-1, 0, 0), m_ResultNormal);
            Assert.Equal(m_Wall.Collider.GetInstanceID(), m_ColliderInstanceID);
            Assert.Equal(m_Wall.Rigidbody.GetInstanceID(), m_RigidBodyOrColliderInstanceID);
            Assert.True(m_HasColliderForce);
            Assert.Equal(new Vector3(20, 0, 0), m_ImpactForce);
            Assert.Equal(m_ResultIntersection, m_ForcePosition);
            Assert.NotEqual(IntPtr.Zero, m_RigidBody);
        }

        [Fact]
        public void TextureManagerPreDownloadsForTheGameObject()
        {
            var go = new GameObject();
            Assert.NotNull(TextureManager.PreDownloadTextureAsync(go));
            Assert.Contains(go, PreDownloadTextureAsync.Requested);
            // PreDownloadTexture_Internal records each object it gets and throws on null, so the
            // null call is expected to raise ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => TextureManager.PreDownloadTextureAsync(null));
        }

        [Fact]
        public void CollisionCastFindsHitsRaycastsAndAppliesForce()
        {
            Assert.True(CollisionCast.SupportRaycaster());
            NativeArray<uint> hits = Native(0u, 0u);
            NativeArray<Bounds> aabbs = Native(new Bounds(), new Bounds());
            // The query box spans x and y −3 to 7 and z −2 to 2, so it overlaps both boxes; mask 1
            // holds only layer 0, so the crate on layer 1 is left out and the single hit is the
            // wall, with its id and bounds.
            int count = CollisionCast.GetHitsAABB(0, new Bounds(new Vector3(2, 2, 0), new Vector3(10, 10, 4)), 2, hits, aabbs, new LayerMask { value = 1 }, true);
            Assert.Equal(1, count);
            Assert.Equal((uint)m_Wall.Collider.GetInstanceID(), hits[0]);
            Assert.Equal(m_Wall.Bounds, aabbs[0]);

            Raycast3D(hits, aabbs, count, 1);
            AssertWallHitWithForce();
            // The wall's force starts at zero in each test, so after one apply it equals the
            // impact force.
            CollisionCast.ApplyParticleForce(m_RigidBody, m_ImpactForce, m_ForcePosition);
            Assert.Equal(new Vector3(20, 0, 0), m_Wall.Force);

            // The rigidbody id reported by the raycast maps back to the wall's GameObject, and the
            // collider id maps back to its Collider component.
            Assert.Equal(m_Wall.GameObject.GetInstanceID(), CollisionCast.GetGameObjectIDFromInstanceID(m_RigidBodyOrColliderInstanceID));
            Assert.Same(m_Wall.Collider, CollisionCast.InstanceIDToColliderComponent(m_ColliderInstanceID));
            var particleSystem = new GameObject();
            int* eventIDs = stackalloc int[] { 4, 9 };
            // The event ids are recorded under the particle system's GameObject in
            // PhysicsScene.CollisionMessages, so both come back in order.
            CollisionCast.SendCollisionMessage(particleSystem, eventIDs, 2);
            Assert.Equal(new List<int> { 4, 9 }, PhysicsScene.CollisionMessages[particleSystem]);
        }

        [Fact]
        public void CollisionCast2DFindsHitsPagesRaycastsAndAppliesForce()
        {
            Assert.True(CollisionCast2D.SupportRaycaster2D());
            var proxies = new FixtureProxy[2];
            // fixed pins the proxies, so the pointer stays valid for every call that uses it,
            // including the raycast.
            fixed (FixtureProxy* hits = proxies)
            {
                // Mask 2 holds only layer 1, so of the two boxes in the −10 to 10 square only the
                // crate is found; its upper y bound is 5 + 1 = 6.
                int count = CollisionCast2D.GetHits(0, -10, -10, 10, 10, 2, hits, new LayerMask { value = 2 }, true, sizeof(FixtureProxy));
                Assert.Equal(1, count);
                Assert.Equal(m_Crate.Collider.GetInstanceID(), proxies[0].ColliderInstanceID);
                Assert.Equal(6, proxies[0].UpperBoundY);
                // Read as min x, min y, max x, max y, the box x −2 to 0, y 5 to 8 meets the crate
                // (x −1 to 1, y 4 to 6), while the box x 2 to 4 lies to its right.
                Assert.True(CollisionCast2D.PerPageAABBIntersectAny(-2, 5, 0, 8, hits, count));
                Assert.False(CollisionCast2D.PerPageAABBIntersectAny(2, 5, 4, 8, hits, count));

                // The box x 3 to 7, y −1 to 1 overlaps the wall, and mask 1 keeps it; the wall
                // overwrites proxies[0], so the raycast below checks the same hit as the 3D test.
                Assert.Equal(1, CollisionCast2D.GetHits(0, 3, -1, 7, 1, 2, hits, new LayerMask { value = 1 }, false, sizeof(FixtureProxy)));
                Raycast2D(hits, 1, 1);
            }
            AssertWallHitWithForce();
            // Same handle and force as in the 3D test, so the wall again ends with (20,0,0).
            CollisionCast2D.ApplyParticleForce(m_RigidBody, m_ImpactForce, m_ForcePosition);
            Assert.Equal(new Vector3(20, 0, 0), m_Wall.Force);
        }

        [Fact]
        public void NaNOrInfiniteTimeScaleReachesNoRaycast()
        {
            // The wall is the only candidate, in both forms, on the path that hits it with time
            // scale 1, so a missing hit can come only from the time scale.
            NativeArray<uint> hits = Native((uint)m_Wall.Collider.GetInstanceID());
            NativeArray<Bounds> aabbs = Native(m_Wall.Bounds);
            FixtureProxy proxy = new FixtureProxy { LowerBoundX = 4, LowerBoundY = -5, UpperBoundX = 6, UpperBoundY = 5, ColliderInstanceID = m_Wall.Collider.GetInstanceID() };
            foreach (float timeScale in new[] { float.NaN, float.PositiveInfinity, float.NegativeInfinity })
            {
                Raycast3D(hits, aabbs, 1, timeScale);
                Raycast2D(&proxy, 1, timeScale);
                Assert.False(m_HasHitCollider);
            }
        }

        [Fact]
        public void TriggerCastGetsCollidersAndSweepsSpheres()
        {
            NativeArray<IntPtr> colliders = Native(IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            // −1 is no collider's id, so its pointer stays zero, while the wall and the crate get
            // handles 1 and 2.
            TriggerCast.GetColliderPtr(Native(m_Wall.Collider.GetInstanceID(), m_Crate.Collider.GetInstanceID(), -1), colliders, 3);
            Assert.Equal(IntPtr.Zero, colliders[2]);
            NativeArray<IntPtr> shapes = Native(IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            NativeArray<IntPtr> actors = Native(IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            // Filled opposite to the expected result, so each entry must be written.
            NativeArray<bool> active = Native(false, true, true);
            TriggerCast.GetShapeActorPtr(colliders, shapes, actors, active, 3);
            // The wall is active and the crate is not; a zero handle reads as inactive.
            Assert.Equal(new[] { true, false, false }, new[] { active[0], active[1], active[2] });
            // Going 4 units along +x from the origin ends at (4,0,0), and with radius 0.5 the wall
            // begins at x 3.5, so the sweep hits it. The crate, widened to y 3.5 to 6.5, lies off
            // the path at y = 0, so it misses.
            Assert.True(TriggerCast.ParticleSphereSweep(shapes[0], actors[0], new Vector3(0, 0, 0), new Vector3(1, 0, 0), 4, 0.5f));
            Assert.False(TriggerCast.ParticleSphereSweep(shapes[1], actors[1], new Vector3(0, 0, 0), new Vector3(1, 0, 0), 4, 0.5f));
        }

        void SphereCast2D(NativeArray<IntPtr> colliders, NativeArray<bool> castResult, NativeArray<bool> anyOverlap, int particleCount, int colliderCount)
        {
            // Particle 0 sits at (3.6,0) and particle 1 at the origin; the radius is size 0.25 ×
            // multiplier 2 × radius scale 1 = 0.5, and the identity matrix leaves the positions
            // unchanged. Velocities and the other size axes are zero pointers; Trigger2DBindings
            // reads only the position, size x and multiplier x.
            NativeArray<float> x = Native(3.6f, 0f), y = Native(0f, 0f), z = Native(0f, 0f), size = Native(0.25f, 0.25f), sizeMul = Native(2f, 2f);
            TriggerCast2D.ParticleBatchSphereCast2D(colliders, Native(0), Ptr(x), Ptr(y), Ptr(z), IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, Ptr(size), IntPtr.Zero, IntPtr.Zero, Ptr(sizeMul), IntPtr.Zero, IntPtr.Zero, Ptr(castResult), Ptr(anyOverlap), particleCount, colliderCount, 0.02f, 1, 0, Matrix4x4.identity);
        }

        [Fact]
        public void TriggerCast2DCastsEachParticleAgainstTheColliders()
        {
            NativeArray<IntPtr> colliders = Native(IntPtr.Zero);
            TriggerCast2D.GetCollider2DPtr(Native(m_Wall.Collider.GetInstanceID()), colliders, 1);
            // castResult starts as false, true, so both entries must be rewritten.
            NativeArray<bool> castResult = Native(false, true), anyOverlap = Native(false);
            // The wall spans x 4 to 6, so particle 0 is 5 − 3.6 − 1 = 0.4 from its edge, within
            // 0.5, and overlaps; particle 1 is 4 away and doesn't. That one overlap sets
            // anyOverlap.
            SphereCast2D(colliders, castResult, anyOverlap, 2, 1);
            Assert.Equal(new[] { true, false }, new[] { castResult[0], castResult[1] });
            Assert.True(anyOverlap[0]);
        }

        [Fact]
        public void SphereCast2DWithoutParticlesOrCollidersReachesNothing()
        {
            // All start true. Trigger2DBindings always writes anyOverlap, and with particles and
            // colliders it writes each result, so these stay true only if neither call below
            // reaches it.
            NativeArray<bool> castResult = Native(true, true), anyOverlap = Native(true);
            SphereCast2D(Native(IntPtr.Zero), castResult, anyOverlap, 0, 1);
            // First no particles with one collider, then two particles with an empty collider
            // list.
            SphereCast2D(Native<IntPtr>(), castResult, anyOverlap, 2, 0);
            Assert.True(castResult[0] && castResult[1] && anyOverlap[0]);
        }
    }
}
