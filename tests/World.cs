using System.Collections.Generic;
using System.Linq;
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

        public static void Reset()
        {
            PlayerLoop.Reset();
            lock (Log)
                Log.Clear();
        }

        public static bool Logged(string part)
        {
            lock (Log)
                return Log.Any(l => l.Contains(part));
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
