using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// One engine for all tests: each test starts it anew and reads the log that the scripts wrote.
    /// </summary>
    static class World
    {
        public static readonly List<string> Log = new List<string>();

        static World()
        {
            Application.logMessageReceived += (text, stack, type) =>
            {
                lock (Log)
                    Log.Add(type + ": " + text);
            };
        }

        /// <summary>A new engine, the default platform and an empty persistent folder.</summary>
        public static void Reset(string platform = null)
        {
            Restart();
            Environment.SetEnvironmentVariable("UNITY_PLATFORM", platform);
            string persistent = Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", persistent);
        }

        /// <summary>A new engine that keeps the persistent folder, as a second start of the game.</summary>
        public static void Restart()
        {
            PlayerLoop.Reset();
            lock (Log)
                Log.Clear();
        }

        /// <summary>Runs the runner's frames until the condition holds, for at most that game time.</summary>
        public static bool Until(Func<bool> condition, float seconds)
        {
            for (float waited = 0; waited < seconds; waited += PlayerLoop.FrameTime)
            {
                if (condition())
                    return true;
                Runner.Wait(PlayerLoop.FrameTime);
            }
            return condition();
        }

        /// <summary>
        /// Runs the runner's frames until the condition holds, for at most that real time: what waits on
        /// files or the network keeps the clock's pace, not the frames'.
        /// </summary>
        public static bool Answered(Func<bool> condition, float seconds = 20)
        {
            System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed.TotalSeconds > seconds)
                    return false;
                Runner.Wait(PlayerLoop.FrameTime);
            }
            return true;
        }

        public static string ActiveScene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

        /// <summary>The version host over stubs/www, or over another folder.</summary>
        public static GameServer.VersionHost VersionHost(string root = null)
        {
            return new GameServer.VersionHost(root ?? Www, System.Net.IPAddress.Loopback, 80);
        }

        public static string Www => Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../stubs/www"));

        /// <summary>Whether a line holds that text; a "\n" at its end stands for the line's end.</summary>
        public static bool Logged(string part)
        {
            lock (Log)
                return Log.Any(l => (l + "\n").Contains(part));
        }

        public static int Count(string part)
        {
            lock (Log)
                return Log.Count(l => l.Contains(part));
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; ++i)
                PlayerLoop.Frame();
        }
    }
}
