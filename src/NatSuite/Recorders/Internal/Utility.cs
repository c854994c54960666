/*
 * Builds a recording file path from a directory chosen once and cached, and a name stamped with
 * the local time to the millisecond plus the given extension.
 */
using UnityEngine;
using System;
using System.IO;
using System.Linq.Expressions;
using Debug = UnityEngine.Debug;

namespace NatSuite.Recorders.Internal {
    public static class Utility {
        private static string directory;

        public static string GetPath (string extension) {
            // Editor runs write to the working directory; player builds use persistent data
            // storage.
            if (directory == null)
                directory = Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor ? Directory.GetCurrentDirectory() : Application.persistentDataPath;
            var timestamp = DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss_fff");
            var name = $"recording_{timestamp}{extension}";
            return Path.Combine(directory, name);
        }
    }
}
