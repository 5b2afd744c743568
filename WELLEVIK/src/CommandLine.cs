/*
 * Reads the program's arguments in two passes and turns them into option properties, an input file
 * list and an output path. The first pass applies each option, consumes the value after -ee or -o,
 * checks that the external editor exists and counts every token it handles. If any tokens are left
 * uncounted and help was not asked for, the second pass walks the arguments again, skips options
 * and their values, and collects the rest as absolute file paths. It stops early at a file that
 * Types.IsHdr accepts. The file list is then sorted, and SetOutputFilePath turns the raw -o value,
 * or the last file's name, into the final output path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace WELLEVIK
{
    public class CommandLine
    {
        /// <summary>
        /// Kept in the same order as the Preset enum, because GetOutputFilePath picks a name with
        /// (int)Parameters.
        /// </summary>
        private string[] PresetName = { "Default", "Dramatic", "Interior", "LDR", "Natural", "Neutral", "Night", "Soft" };

        /// <summary>
        /// On bad input, Error is set and the constructor returns at once, so later fields keep the
        /// defaults set below and OutputFilePath is never resolved.
        /// </summary>
        public CommandLine(string[] args)
        {
            Align = true;
            Deghosting = true;
            PanoramaMode = false;
            Tiff = false;
            Tiff16 = false;
            Resize = 1;
            Help = false;
            ConvertProfile = false;
            ExternalEditorPath = null;
            OutputFilePath = null;
            OutputFormat = false;
            Parameters = Preset.Default;
            Files = new List<string>();
            NoiseReduction = 0;
            // Counts the tokens the first pass uses, including the values of -ee and -o.
            // args.Length - count is then the number of file arguments.
            int count = 0;

            // These two flags mark that the next token is the value of -ee or -o.
            bool extEditor = false;
            bool outFile = false;

            foreach (string arg in args)
            {
                // While a value is pending, the switch is skipped, so the value is never read as
                // an option. For example, "-o -x2" stores "-x2" as the output path.
                if (!extEditor && !outFile)
                {
                    // Lowercased before matching, so "-JPEG" and "-jpeg" are the same option.
                    switch (arg.ToLower())
                    {
                        case "--help":
                        case "/help":
                        case "/h":
                        case "-h":
                            Help = true;
                            count++;
                            break;
                        case "-da":
                            Align = false;
                            count++;
                            break;
                        case "-dd":
                            Deghosting = false;
                            count++;
                            break;
                        case "-pm":
                            PanoramaMode = true;
                            count++;
                            break;
                        case "-srgb":
                            ConvertProfile = true;
                            count++;
                            break;
                        case "-ee":
                            count++;
                            extEditor = true;
                            break;
                        case "-o":
                            count++;
                            outFile = true;
                            break;
                        // Options are applied in order, so when several format or size options
                        // appear, the last one sets Tiff, Resize or NoiseReduction. Tiff alone
                        // picks the tif or jpg extension in GetOutputFilePath.
                        case "-jpeg":
                            Tiff = false;
                            OutputFormat = true;
                            count++;
                            break;
                        case "-tiff8":
                            Tiff = true;
                            Tiff16 = false;
                            OutputFormat = true;
                            count++;
                            break;
                        case "-tiff16":
                            Tiff = true;
                            Tiff16 = true;
                            OutputFormat = true;
                            count++;
                            break;
                        // Resize can only become 1 to 4, through these four tokens.
                        case "-x1":
                            Resize = 1;
                            count++;
                            break;
                        case "-x2":
                            Resize = 2;
                            count++;
                            break;
                        case "-x3":
                            Resize = 3;
                            count++;
                            break;
                        case "-x4":
                            Resize = 4;
                            count++;
                            break;
                        // NoiseReduction can only become 0 to 9, one token per level.
                        case "-n0":
                            NoiseReduction = 0;
                            count++;
                            break;
                        case "-n1":
                            NoiseReduction = 1;
                            count++;
                            break;
                        case "-n2":
                            NoiseReduction = 2;
                            count++;
                            break;
                        case "-n3":
                            NoiseReduction = 3;
                            count++;
                            break;
                        case "-n4":
                            NoiseReduction = 4;
                            count++;
                            break;
                        case "-n5":
                            NoiseReduction = 5;
                            count++;
                            break;
                        case "-n6":
                            NoiseReduction = 6;
                            count++;
                            break;
                        case "-n7":
                            NoiseReduction = 7;
                            count++;
                            break;
                        case "-n8":
                            NoiseReduction = 8;
                            count++;
                            break;
                        case "-n9":
                            NoiseReduction = 9;
                            count++;
                            break;
                        // Each preset token maps to the Preset value of the same name, which also
                        // picks the PresetName used in the default output file name.
                        case "-default":
                            Parameters = Preset.Default;
                            count++;
                            break;
                        case "-dramatic":
                            Parameters = Preset.Dramatic;
                            count++;
                            break;
                        case "-interior":
                            Parameters = Preset.Interior;
                            count++;
                            break;
                        case "-ldr":
                            Parameters = Preset.LDR;
                            count++;
                            break;
                        case "-natural":
                            Parameters = Preset.Natural;
                            count++;
                            break;
                        case "-neutral":
                            Parameters = Preset.Neutral;
                            count++;
                            break;
                        case "-night":
                            Parameters = Preset.Night;
                            count++;
                            break;
                        case "-soft":
                            Parameters = Preset.Soft;
                            count++;
                            break;
                        default:
                            // An empty argument is a wrong parameter too; any other unknown
                            // token that does not start with '-' is taken as an input file in
                            // the second pass.
                            if (arg.Length == 0 || arg.ToLower()[0] == '-')
                            {
                                Error = "Wrong parameter.";
                                return;
                            }
                            break;

                    }
                    continue;
                }
                // This is the token right after -ee. It counts as used and must name an existing
                // file, or parsing ends with an error.
                if (extEditor)
                {
                    count++;
                    extEditor = false;
                    ExternalEditorPath = arg;
                    if (!File.Exists(ExternalEditorPath))
                    {
                        Error = "External editor not found.";
                        return;
                    }
                    continue;
                }
                // This is the token right after -o. It is stored raw here and resolved against the
                // input files at the end of the constructor.
                count++;
                outFile = false;
                OutputFilePath = arg;
            }
            // True when at least one option or option value was recognised, even if no files were
            // given.
            Commands = (count > 0);
            // With no file arguments, or when help was asked for, the constructor returns here.
            // Files stays empty and OutputFilePath keeps the raw -o value or null.
            if (args.Length - count == 0 || Help)
            {
                return;
            }
            FileInfo fi = null;
            bool hdrFound = false;
            // A trailing -ee or -o with no value leaves its flag set after the first pass.
            extEditor = false;
            outFile = false;
            // Second pass: only the tokens the first pass did not count end up in Files.
            foreach (string arg in args)
            {
                if (!extEditor && !outFile)
                {
                    switch (arg.ToLower())
                    {
                        // The options already applied are skipped. The help tokens need no case
                        // here, because the constructor has already returned when help is set.
                        case "-da":
                        case "-dd":
                        case "-pm":
                        case "-srgb":
                        case "-jpeg":
                        case "-tiff8":
                        case "-tiff16":
                        case "-x1":
                        case "-x2":
                        case "-x3":
                        case "-x4":
                        case "-n0":
                        case "-n1":
                        case "-n2":
                        case "-n3":
                        case "-n4":
                        case "-n5":
                        case "-n6":
                        case "-n7":
                        case "-n8":
                        case "-n9":
                        case "-default":
                        case "-dramatic":
                        case "-interior":
                        case "-ldr":
                        case "-natural":
                        case "-neutral":
                        case "-night":
                        case "-soft":
                            break;
                        // Marks the next token as the -ee or -o value so it is not taken as an
                        // input file.
                        case "-ee":
                            extEditor = true;
                            break;
                        case "-o":
                            outFile = true;
                            break;
                        default:
                            // FullName makes a relative argument absolute against the current
                            // directory.
                            fi = new FileInfo(arg);
                            Files.Add(fi.FullName);
                            hdrFound = Types.IsHdr(arg);
                            break;
                    }
                    // Once Types.IsHdr accepts a file, the scan ends, so no argument after it is
                    // read.
                    if (hdrFound)
                        break;
                    continue;
                }
                // Reached only for the value token after -ee or -o. It is skipped and the pending
                // flag is cleared.
                extEditor = false;
                outFile = false;
            }
            // Sorting fixes which file is last, and the default output name and directory are
            // taken from that file.
            Files.Sort();
            // With a single image there is nothing to align or deghost against, so both are turned
            // off whatever the options said.
            if (Files.Count == 1)
            {
                Align = false;
                Deghosting = false;
            }

            // Called only when Files has at least one entry, which GetOutputFilePath needs.
            SetOutputFilePath(OutputFilePath);
        }

        #region Public methods

        /// <summary>
        /// Needs a non-empty Files list. For example, with files C:\img\a.jpg and C:\img\b.jpg,
        /// preset Default, Tiff false and no path, it returns C:\img\b-HDR(2)_Default.jpg.
        /// </summary>
        public string GetOutputFilePath(string path)
        {
            FileInfo fi = null;
            if (path != null)
            {
                // A bare file name with no directory separator is put in the last input file's
                // directory. For example, "out.png" next to C:\img\b.jpg becomes C:\img\out.png
                // before the extension is changed.
                if (!path.Contains("\\") && !path.Contains("/"))
                {
                    fi = new FileInfo(Files[Files.Count - 1]);
                    path = fi.FullName.Substring(0, fi.FullName.Length - fi.Name.Length) + path;
                }
                fi = new FileInfo(path);

                // Any extension the caller gave is replaced by tif or jpg according to Tiff, so
                // "out.png" becomes "out.jpg". A 16-bit TIFF also gets "tif".
                return string.Format("{0}.{1}", fi.FullName.Substring(0, fi.FullName.Length - fi.Extension.Length), Tiff ? "tif" : "jpg");
            }

            fi = new FileInfo(Files[Files.Count - 1]);

            return string.Format("{0}-HDR({1})_{2}.{3}", fi.FullName.Substring(0, fi.FullName.Length - fi.Extension.Length), Files.Count, PresetName[(int)Parameters], Tiff ? "tif" : "jpg");
        }

        /// <summary>
        /// OutputFile records whether the caller supplied a path, as opposed to a generated default
        /// name.
        /// </summary>
        public void SetOutputFilePath(string path)
        {
            OutputFilePath = GetOutputFilePath(path);
            OutputFile = (path != null);
        }

        #endregion

        #region Public properties

        public string Error { get; private set; }
        public bool Align { get; private set; }
        public bool Deghosting { get; private set; }
        public bool PanoramaMode { get; private set; }
        public bool Tiff { get; private set; }
        public bool Tiff16 { get; private set; }
        public int Resize { get; private set; }
        public bool Help { get; private set; }
        public bool ConvertProfile { get; private set; }
        public string ExternalEditorPath { get; private set; }
        public bool OutputFile { get; private set; }
        public bool OutputFormat { get; private set; }
        public bool Commands { get; private set; }
        public string OutputFilePath { get; private set; }
        public List<string> Files { get; private set; }
        public int NoiseReduction { get; private set; }
        /// <summary>
        /// The order of these values must match PresetName.
        /// </summary>
        public enum Preset { Default, Dramatic, Interior, LDR, Natural, Neutral, Night, Soft }
        public Preset Parameters { get; private set; }

        #endregion

    }
}
