// Stand-in for UnityEngine.Application (the Unity engine cannot be had here): the persistent data folder, which the
// host chooses.
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "Mutato");
    }
}
