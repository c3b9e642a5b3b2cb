// Stand-in for UnityEngine.Application (the Unity engine cannot be had here): the persistent data folder, which the
// host chooses, and whether the game is playing (the host runs it so; edit mode is the host's to set).
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "Mutato");

        public static bool isPlaying { get; set; } = true;
    }
}
