using System;
using System.IO;

namespace MM7ClientDemo.Controls
{
    /// <summary>
    /// Paths in the boxes may be relative to the program's folder; they are made absolute at send time.
    /// </summary>
    internal static class Helper
    {
        private static string ProgramFolder => AppDomain.CurrentDomain.BaseDirectory;

        public static string GetAbsolutePath(string path)
        {
            return Path.GetFullPath(Path.Combine(ProgramFolder, path));
        }

        /// <summary>
        /// A file outside the program's folder tree keeps its absolute path only when no relative one exists (another drive).
        /// </summary>
        public static string GetRelativePath(string path)
        {
            Uri relative = new Uri(ProgramFolder).MakeRelativeUri(new Uri(Path.GetFullPath(path)));
            if (relative.IsAbsoluteUri)
                return path;
            return Uri.UnescapeDataString(relative.ToString()).Replace('/', Path.DirectorySeparatorChar);
        }
    }
}
