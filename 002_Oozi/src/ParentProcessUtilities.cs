using System;
using System.Diagnostics;
using System.IO;

namespace ProcessManager
{
    /// <summary>
    /// Finds the process that started this one (the launcher).
    /// </summary>
    public static class ParentProcessUtilities
    {
        /// <summary>
        /// Reads the parent id from /proc/self/stat ("pid (name) state ppid ..."); the name may hold
        /// spaces or brackets, so the fields are taken after the last ')'. Returns null when there
        /// is no readable parent.
        /// </summary>
        public static Process GetParentProcess()
        {
            try
            {
                string stat = File.ReadAllText("/proc/self/stat");
                string[] fields = stat.Substring(stat.LastIndexOf(')') + 2).Split(' ');
                int parentId = int.Parse(fields[1]);
                return parentId > 0 ? Process.GetProcessById(parentId) : null;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
