// Stand-in for UnityEngine.Resources (the Unity engine cannot be had here): answers the assets that the host
// registers under a path (EngineHost.RegisterResource), as Unity answers those in Resources folders.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            Object asset;
            _assets.TryGetValue(path, out asset);
            return asset;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path) as T;
        }
    }
}
