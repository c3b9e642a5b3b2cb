using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;

namespace MutatoExample
{
    /// <summary>
    /// Plays the engine's part: builds the ship (or, with "pets", the pet prototype) and runs its frames in
    /// real time until Ctrl+C or until the given number of seconds has passed.
    /// </summary>
    public static class Program
    {
        private const float FRAME_SECONDS = 1f / 60f;

        private static volatile bool _stopped;

        public static int Main(string[] args)
        {
            bool pets = false;
            float seconds = -1f;

            foreach (string arg in args)
            {
                if (arg == "pets")
                {
                    pets = true;
                }
                else if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                {
                    Console.Error.WriteLine("usage: dotnet run --project example [-- [pets] [seconds]]");
                    return 2;
                }
            }

            Application.persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Mutato");
            Directory.CreateDirectory(Application.persistentDataPath);

            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                _stopped = true;
            };

            EngineHost.NewScene();
            if (pets)
            {
                PetPrototype.Build();
            }
            else
            {
                Ship.Build();
            }

            Stopwatch clock = Stopwatch.StartNew();
            long frames = 0;
            while (!_stopped && (seconds < 0f || frames * FRAME_SECONDS < seconds))
            {
                EngineHost.Step(FRAME_SECONDS);
                frames++;

                int ahead = (int)(frames * FRAME_SECONDS * 1000f - clock.ElapsedMilliseconds);
                if (ahead > 0)
                {
                    Thread.Sleep(ahead);
                }
            }

            return 0;
        }
    }
}
