using System;
using System.IO;

namespace Tests
{
    static class TempFolder
    {
        /// <summary>
        /// A new empty folder under the system's temporary folder.
        /// </summary>
        public static string New(string prefix)
        {
            string dir = Path.Combine(Path.GetTempPath(), prefix + "-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
