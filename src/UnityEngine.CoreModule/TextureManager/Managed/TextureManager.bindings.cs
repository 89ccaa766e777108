/*
 * Exposes texture pre-downloading to scripts: the public method hands a GameObject to a native
 * call and returns its AsyncOperation, while the internal members are managed-only bodies with
 * fixed results.
 */
using System;
using System.ComponentModel;
using UnityEngine.Bindings;
using System.Runtime.CompilerServices;



namespace UnityEngine
{
    [StaticAccessor("GetTextureManager()")]
    [NativeHeader("Modules/TextureManager/Public/TextureManagerPreDownloadOperation.h")]
    [NativeHeader("Modules/TextureManager/Public/TextureManager.h")]
    public static class TextureManager
    {
        internal static void GenerateWebStreamingDataInternal(string[] guids) { }
        internal static void SetWebstreamingInternal(string[] textureGuids, string[] spriteatlasGuids, bool disable) { }
        internal static bool GetUseTextureManagerInternal() { return false; }
        internal static string GetCachePathInternal() { return string.Empty; }

        /// <summary>
        /// Bound with a double-colon accessor, so the native call is a scope-qualified static
        /// function rather than a member reached through GetTextureManager(); NativeThrows lets
        /// native errors surface as managed exceptions.
        /// </summary>
        [StaticAccessor("PreDownloadTextureAsync", StaticAccessorType.DoubleColon)]
        [NativeThrows]
        [MethodImpl(MethodImplOptions.InternalCall)]
        private static extern AsyncOperation PreDownloadTexture_Internal(UnityEngine.Object obj);

        /// <summary>
        /// The GameObject is passed on as a plain UnityEngine.Object, and callers can await or poll
        /// the returned operation.
        /// </summary>
        public static AsyncOperation PreDownloadTextureAsync(GameObject go)
        {
            return PreDownloadTexture_Internal(go);
        }
    }
}
