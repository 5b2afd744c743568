using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace WELLEVIK
{
    /// <summary>
    /// One tag printed by ExifTool: its group, its name and its print-converted value.
    /// </summary>
    public struct ExifTagItem
    {
        public string group;
        public string name;
        public string value;
    }

    /// <summary>
    /// Runs ExifTool.exe on one file and keeps the tags it prints, looked up by tag name.
    /// </summary>
    public class ExifToolWrapper
    {
        private readonly Dictionary<string, ExifTagItem> _Tags = new Dictionary<string, ExifTagItem>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Reads every tag of the file. With removeWhitespaceInTagNames the tool prints tag names
        /// (ExposureTime) instead of descriptions (Exposure Time). The first tag of a name wins.
        /// </summary>
        public void Run(string file, bool removeWhitespaceInTagNames)
        {
            Process process = new Process();
            process.StartInfo.FileName = Program.Path + "\\ExifTool.exe";
            process.StartInfo.Arguments = (removeWhitespaceInTagNames ? "-s " : "") + "-fast -G -t -m -q -q \"" + file + "\"";
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.StandardOutputEncoding = Encoding.UTF8;
            process.Start();

            string line;
            while ((line = process.StandardOutput.ReadLine()) != null)
            {
                string[] fields = line.Split(new char[] { '\t' }, 3);
                if (fields.Length == 3 && !_Tags.ContainsKey(fields[1]))
                    _Tags.Add(fields[1], new ExifTagItem { group = fields[0], name = fields[1], value = fields[2] });
            }
            process.WaitForExit();
            process.Dispose();
        }

        /// <summary>
        /// The tag of that name, or null when the file has none.
        /// </summary>
        public ExifTagItem? Find(string tagName)
        {
            ExifTagItem tag;
            if (_Tags.TryGetValue(tagName, out tag))
                return tag;
            return null;
        }
    }
}
