// Stand-in for part of Unity's UnityEngine (not the real engine; written from the game's calls):
// Resources - assets registered by the host (stand-in-only Resources.Add), else blank placeholders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, Object> placeholders = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        // Stand-in only. A GameObject added here becomes a prefab: it leaves the scene (no frames, not found),
        // and Instantiate makes live copies of it.
        public static void Add(string path, Object asset)
        {
            if (asset is GameObject go) EngineLoop.MakeAsset(go);
            assets[path] = asset;
        }

        // The registered asset, else a blank placeholder named after the path (the same one on each call):
        // an AudioClip under "Music/" or when the path names a "Sound"/"SFX", else a blank 64x64 Texture2D.
        public static Object Load(string path)
        {
            if (assets.TryGetValue(path, out var a) && a) return a;
            if (placeholders.TryGetValue(path, out var p) && p) return p;
            bool audio = path.StartsWith("Music/", StringComparison.OrdinalIgnoreCase)
                || path.IndexOf("Sound", StringComparison.OrdinalIgnoreCase) >= 0
                || path.IndexOf("SFX", StringComparison.OrdinalIgnoreCase) >= 0;
            p = audio
                ? new AudioClip { name = path, length = path.StartsWith("Music/", StringComparison.OrdinalIgnoreCase) ? 120f : 1f }
                : (Object)new Texture2D(64, 64) { name = path };
            placeholders[path] = p;
            return p;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path) as T;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            if (assetToUnload == null) return;
            foreach (var p in new List<KeyValuePair<string, Object>>(placeholders))
                if (ReferenceEquals(p.Value, assetToUnload)) placeholders.Remove(p.Key);
        }

        internal static void Reset()
        {
            assets.Clear();
            placeholders.Clear();
        }
    }
}
