/*
 * Tests a permission API by choosing which permissions a request will grant, then checking the
 * authorization results and the granted and denied callbacks. xUnit builds a fresh instance for
 * each test, so the constructor resets the shared static Granting and Authorized lists and makes
 * Camera the only permission a request grants. Callback and check results go into two recording
 * lists, which the tests then compare.
 */
using System.Collections.Generic;
using EngineStandIn;
using UnityEngine.OpenHarmony;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace UnityEngine.Tests
{
    public class PermissionTests
    {
        /// <summary>
        /// Collects each permission reported as granted, in arrival order, from either the
        /// callbacks object or a check action.
        /// </summary>
        readonly List<string> m_Granted = new List<string>();
        readonly List<string> m_Denied = new List<string>();
        readonly PermissionCallbacks m_Callbacks = new PermissionCallbacks();

        public PermissionTests()
        {
            Binder.Bind();
            // Clearing first stops a permission authorized in an earlier test from carrying over
            // into this one.
            OpenHarmonyPermissionBindingsHelpers.Granting.Clear();
            OpenHarmonyPermissionBindingsHelpers.Authorized.Clear();
            // Camera is the only permission a request will grant, so Microphone and FineLocation
            // come back denied below.
            OpenHarmonyPermissionBindingsHelpers.Granting.Add(Permission.Camera);
            m_Callbacks.PermissionGranted += m_Granted.Add;
            m_Callbacks.PermissionDenied += m_Denied.Add;
        }

        [Fact]
        public void RequestedPermissionThatTheUserGrantsIsAuthorized()
        {
            Assert.False(Permission.HasUserAuthorizedPermission(Permission.Camera));
            Permission.RequestUserPermission(Permission.Camera);
            Assert.True(Permission.HasUserAuthorizedPermission(Permission.Camera));
        }

        [Fact]
        public void RequestingSeveralWithoutCallbacksAuthorizesOnlyTheGranted()
        {
            Permission.RequestUserPermissions(new[] { Permission.Camera, Permission.Microphone });
            Assert.True(Permission.HasUserAuthorizedPermission(Permission.Camera));
            Assert.False(Permission.HasUserAuthorizedPermission(Permission.Microphone));
        }

        [Fact]
        public void CallbacksHearWhichPermissionsAreGrantedAndWhichDenied()
        {
            // Denials keep request order, so the expected array lists Microphone before
            // FineLocation.
            Permission.RequestUserPermissions(new[] { Permission.Camera, Permission.Microphone, Permission.FineLocation }, m_Callbacks);
            Assert.Equal(new[] { Permission.Camera }, m_Granted);
            Assert.Equal(new[] { Permission.Microphone, Permission.FineLocation }, m_Denied);
        }

        [Fact]
        public void RequestingOneWithCallbacksReportsItsDenial()
        {
            Permission.RequestUserPermission(Permission.Microphone, m_Callbacks);
            Assert.Empty(m_Granted);
            Assert.Equal(new[] { Permission.Microphone }, m_Denied);
        }

        [Fact]
        public void CheckCallsTheAuthorizedOrTheUnauthorizedAction()
        {
            Permission.RequestUserPermission(Permission.Camera);
            Permission.CheckUserAuthorizedPermission(Permission.Camera, m_Granted.Add, m_Denied.Add);
            Permission.CheckUserAuthorizedPermission(Permission.Microphone, m_Granted.Add, m_Denied.Add);
            // A null denied action must be tolerated: Microphone is denied again, yet m_Denied
            // still holds it only once.
            Permission.CheckUserAuthorizedPermission(Permission.Microphone, m_Granted.Add, null);
            Assert.Equal(new[] { Permission.Camera }, m_Granted);
            Assert.Equal(new[] { Permission.Microphone }, m_Denied);
        }

        [Fact]
        public void NullAndEmptyArgumentsAskNothing()
        {
            // Null requests and checks ask nothing and report nothing, so both recording lists
            // stay empty.
            Assert.False(Permission.HasUserAuthorizedPermission(null));
            Permission.RequestUserPermission(null);
            Permission.RequestUserPermission(null, m_Callbacks);
            Permission.RequestUserPermissions(null);
            Permission.CheckUserAuthorizedPermission(null, m_Granted.Add, m_Denied.Add);
            Assert.Empty(m_Granted);
            Assert.Empty(m_Denied);
        }
    }
}
