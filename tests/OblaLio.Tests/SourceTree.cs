using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace OblaLio.Tests
{
    /// <summary>
    /// The program's own files under src/, read as data where a page can't run here.
    /// </summary>
    static class SourceTree
    {
        public static readonly string Src = FindSrc();

        static string FindSrc()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "src", "OblaLio.csproj")))
            {
                dir = dir.Parent;
            }
            return Path.Combine(dir.FullName, "src");
        }

        public static string PathOf(string relative)
        {
            return Path.Combine(Src, relative.TrimStart('/'));
        }

        public static string Relative(string path)
        {
            return Path.GetRelativePath(Src, path).Replace('\\', '/');
        }

        public static IEnumerable<string> Files(string pattern)
        {
            return Directory.EnumerateFiles(Src, pattern, SearchOption.AllDirectories)
                .Where(f => !Relative(f).StartsWith("bin/") && !Relative(f).StartsWith("obj/"));
        }

        /// <summary>
        /// Every XAML file, as a path relative to src/ such as "Demos/CableReplace.xaml".
        /// </summary>
        public static List<string> Pages()
        {
            return Files("*.xaml").Select(Relative).ToList();
        }
    }
}
