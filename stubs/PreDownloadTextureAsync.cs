// Stand-in for the engine's TextureManager (not rebuilt): a texture pre-download that the engine starts for an
// object; it remembers the objects it was asked for.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EngineStandIn
{
    /// <summary>
    /// The engine's texture pre-download, bound to UnityEngine.TextureManager.
    /// </summary>
    public static class PreDownloadTextureAsync
    {
        /// <summary>
        /// The objects whose textures the engine was asked to pre-download.
        /// </summary>
        public static readonly List<UnityEngine.Object> Requested = new List<UnityEngine.Object>();

        public static AsyncOperation PreDownloadTexture_Internal(UnityEngine.Object obj)
        {
            if (obj == null)
                throw new ArgumentNullException(nameof(obj));
            Requested.Add(obj);
            return new AsyncOperation();
        }
    }
}
