/*
 * Finds a process's parent through Windows performance counters. Parent first maps the process id
 * to its counter instance name (the process name, then name#1, name#2 and so on), then reads that
 * instance's "Creating Process ID" counter and opens the process with that id.
 */
using System.Diagnostics;

namespace WELLEVIK
{
    public static class ProcessExtensions
    {
        /// <summary>
        /// Tries the instance names in index order and reads each one's "ID Process" counter until
        /// it matches pid.
        /// </summary>
        private static string FindIndexedProcessName(int pid)
        {
            string processName = Process.GetProcessById(pid).ProcessName;
            Process[] processesByName = Process.GetProcessesByName(processName);
            string processIndexdName = null;

            for (int index = 0; index < processesByName.Length; index++)
            {
                processIndexdName = index == 0 ? processName : processName + "#" + index;
                // A counter created for a matching instance is disposed before returning.
                var processId = new PerformanceCounter("Process", "ID Process", processIndexdName);
                if ((int)processId.NextValue() == pid)
                {
                    processId.Dispose();
                    return processIndexdName;
                }
                processId.Dispose();
            }

            // When no instance matches, the last name tried is returned, not null.
            return processIndexdName;
        }

        private static Process FindPidFromIndexedProcessName(string indexedProcessName)
        {
            // Process.GetProcessById throws if no running process has the id read from the
            // counter.
            using (var parentId = new PerformanceCounter("Process", "Creating Process ID", indexedProcessName))
                return Process.GetProcessById((int)parentId.NextValue());
        }

        public static Process Parent(this Process process)
        {
            return FindPidFromIndexedProcessName(FindIndexedProcessName(process.Id));
        }
    }
}
