/*
 * Runs the external ExifTool.exe from the program folder to read and write ICC profiles and XMP
 * metadata, and edits XMP text in memory. Byte inputs are first written to GUID-named temp files;
 * the tool then runs synchronously with a quoted command line, and any output file is read back
 * and deleted. The path-based readers return null when the tool wrote nothing or an exception
 * occurred. GetOrientation, SetOrientation and SetColorSpace never launch the tool and only scan
 * trimmed XMP lines for one element.
 */
using System;
using System.Text;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace WELLEVIK
{
    public static class ExifTool
    {
        /// <summary>
        /// Each read builds a fresh GUID name, so callers keep it in a local before appending the
        /// extension their command line relies on.
        /// </summary>
        private static String NewTmpFile
        {
            get
            {
                return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            }
        }

        /// <summary>
        /// Blocks until the tool exits and ignores its exit code, so a failed run shows up only as
        /// a missing output file.
        /// </summary>
        private static void Execute(String parameters)
        {
            System.Diagnostics.Process extool = new System.Diagnostics.Process();
            extool.StartInfo.FileName = Program.Path + "\\ExifTool.exe";
            extool.StartInfo.Arguments = parameters;
            extool.StartInfo.UseShellExecute = false;
            extool.StartInfo.CreateNoWindow = true;
            extool.StartInfo.WorkingDirectory = Program.Path;
            extool.Start();
            extool.WaitForExit();
            extool.Dispose();
        }

        /// <summary>
        /// Returns null if the file is absent; otherwise it reads the whole file and deletes it, so
        /// each output file is consumed by one call. The int cast limits this to files under 2 GB.
        /// </summary>
        private static Byte[] BinaryData(String tmpFile)
        {
            Byte[] buffer = null;
            if (File.Exists(tmpFile))
            {
                using (BinaryReader reader = new BinaryReader(File.Open(tmpFile, FileMode.Open, FileAccess.Read, FileShare.Read)))
                {
                    buffer = reader.ReadBytes((int)reader.BaseStream.Length);
                    reader.Close();
                }
                File.Delete(tmpFile);
            }
            return buffer;
        }

        public static Byte[] ReadICCProfile(String imagePath)
        {
            try
            {
                String tmpFile = NewTmpFile + ".icc";
                // Both paths are wrapped in double quotes so that spaces survive. Any exception,
                // including a failed process start, yields null.
                String parameters = "-b -icc_profile -w icc -o \"" + tmpFile + "\" " + "\"" + imagePath + "\"";
                Execute(parameters);
                return BinaryData(tmpFile);
            }
            catch
            {
                return null;
            }
        }

        public static Byte[] ReadICCProfile(Byte[] image)
        {
            // This write is outside any try, so I/O errors reach the caller, unlike failures
            // inside the path overload it delegates to.
            String tmpFile = NewTmpFile + ".tif";
            using (BinaryWriter writer = new BinaryWriter(File.Open(tmpFile, FileMode.Create)))
            {
                writer.Write(image);
                writer.Close();
            }
            Byte[] result = ReadICCProfile(tmpFile);
            File.Delete(tmpFile);
            return result;
        }

        public static void WriteICCProfile(Byte[] data, String imagePath, String programName)
        {
            String tmpFile = NewTmpFile + ".icc";
            // -icc_profile<= loads the tag from the temp file, and -overwrite_original_in_place
            // rewrites the image itself. Software is set to programName in the same run.
            String parameters = "-overwrite_original_in_place -icc_profile<=\"" + tmpFile + "\" " +
                                "-software=\"" + programName + "\" \"" + imagePath + "\"";

            // The writer is disposed in finally before Execute, so the data is flushed and the
            // file closed before the tool opens it.
            BinaryWriter writer = new BinaryWriter(File.Open(tmpFile, FileMode.Create));
            try
            {
                writer.Write(data);
            }
            finally
            {
                if (writer != null)
                    writer.Dispose();
            }

            Execute(parameters);
            File.Delete(tmpFile);
        }

        public static Byte[] ReadMetadata(String imagePath)
        {
            try
            {
                String tmpFile = NewTmpFile + ".xmp";
                // With only -o and an .xmp target, the tool writes the image's metadata as an XMP
                // file, which BinaryData then returns.
                String parameters = "-o \"" + tmpFile + "\" " + "\"" + imagePath + "\"";
                Execute(parameters);
                return BinaryData(tmpFile);
            }
            catch
            {
                return null;
            }
        }

        public static Byte[] ReadMetadata(Exif exif)
        {
            BitmapMetadata metadata = new BitmapMetadata("tiff");
            exif.TifCopyTo(metadata);

            Byte[] data = new Byte[4];
            // Builds a one-pixel RGB24 TIFF that carries the metadata, so the tool can convert it
            // like any image file. One pixel of 3 bytes gives stride 3, and the 4-byte array
            // covers it.
            BitmapSource bitmap = BitmapSource.Create(1, 1, 96, 96, PixelFormats.Rgb24, null, data, 3);
            BitmapFrame frame = BitmapFrame.Create(bitmap, null, metadata, null);
            TiffBitmapEncoder encoder = new TiffBitmapEncoder();
            encoder.Compression = TiffCompressOption.None;
            encoder.Frames.Add(frame);

            String tmpFile = NewTmpFile + ".tif"; 
            using (Stream stream = File.Open(tmpFile, FileMode.Create, FileAccess.Write))
            {
                encoder.Save(stream);
            }

            // Goes through the path overload, so this returns null under the same conditions; the
            // temp TIFF is deleted afterwards.
            Byte[] result = ReadMetadata(tmpFile);
            File.Delete(tmpFile);
            return result;
        }

        public static void WriteMetadata(Byte[] data, String imagePath, String programName)
        {
            String tmpFile = NewTmpFile + ".xmp";
            // -Tagsfromfile copies the tags found in the temp XMP into the image in place.
            String parameters = "-overwrite_original_in_place -Tagsfromfile \"" + tmpFile + "\" " +
                                    "-software=\"" + programName + "\" \"" + imagePath + "\"";

            BinaryWriter writer = new BinaryWriter(File.Open(tmpFile, FileMode.Create));
            try
            {
                writer.Write(data);
            }
            finally
            {
                if (writer != null)
                    writer.Dispose();
            }

            Execute(parameters);
            File.Delete(tmpFile);
        }

        /// <summary>
        /// Writes both temp files and applies them in one tool run, so the image is rewritten once
        /// rather than twice.
        /// </summary>
        public static void WriteMetadata(Byte[] data, Byte[] icc, String imagePath, String programName)
        {
            String xmpFile = NewTmpFile + ".xmp";
            using (BinaryWriter writer = new BinaryWriter(File.Open(xmpFile, FileMode.Create)))
            {
                writer.Write(data);
                writer.Close();
            }

            String iccFile = NewTmpFile + ".icc";
            using (BinaryWriter writer = new BinaryWriter(File.Open(iccFile, FileMode.Create)))
            {
                writer.Write(icc);
                writer.Close();
            }

            String parameters = "-overwrite_original_in_place -Tagsfromfile \"" + xmpFile + "\" " + "-icc_profile<=\"" + iccFile + "\" " +
                                    "-software=\"" + programName + "\" \"" + imagePath + "\"";
            Execute(parameters);
            File.Delete(xmpFile);
            File.Delete(iccFile);
        }

        /// <summary>
        /// Returns 1 when no trimmed line starts with the element, or when its content fails to
        /// parse; exceptions are swallowed. Only the element form on its own line is matched, not
        /// an attribute. Example: "  &lt;tiff:Orientation&gt;6&lt;/tiff:Orientation&gt;" trims,
        /// matches the 18-character opening tag, and is stripped of both tags to "6", giving 6.
        /// </summary>
        public static int GetOrientation(Byte[] data)
        {
            int orientation = 1;
            try
            {
                MemoryStream ms = new MemoryStream(data);
                using (TextReader tr = new StreamReader(ms))
                {
                    String s;
                    while ((s = tr.ReadLine()) != null)
                    {
                        s = s.Trim();
                        // The length check keeps Substring from throwing on lines shorter than the
                        // tag.
                        if ((s.Length >= 18) && (s.Substring(0, 18) == "<tiff:Orientation>"))
                        {
                            s = s.Replace("<tiff:Orientation>", "").Replace("</tiff:Orientation>", "");
                            orientation = int.Parse(s);
                            break;
                        }
                    }
                }
            }
            catch
            { }

            return orientation;
        }

        /// <summary>
        /// Every line comes out trimmed and ended by Environment.NewLine. If nothing matches, no
        /// element is added. On any exception data keeps its old content, because it is assigned
        /// only at the end.
        /// </summary>
        public static void SetOrientation(ref byte[] data, int orientation)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                MemoryStream ms = new MemoryStream(data);
                using (TextReader tr = new StreamReader(ms))
                {
                    String s;
                    while ((s = tr.ReadLine()) != null)
                    {
                        s = s.Trim();
                        if ((s.Length >= 18) && (s.Substring(0, 18) == "<tiff:Orientation>"))
                        {
                            s = String.Format("<tiff:Orientation>{0}</tiff:Orientation>", orientation);
                        }
                        sb.AppendLine(s);
                    }
                }

                // Disposing the StreamWriter flushes its UTF-8 output and closes ms; ToArray still
                // works on a closed MemoryStream.
                ms = new MemoryStream();
                using (TextWriter tw = new StreamWriter(ms))
                {
                    tw.Write(sb.ToString());
                }

                data = ms.ToArray();
            }
            catch
            {}
        }

        /// <summary>
        /// Same rebuild as SetOrientation for the 17-character opening tag
        /// "&lt;exif:ColorSpace&gt;". The number is written in decimal, so 1 gives
        /// "&lt;exif:ColorSpace&gt;1&lt;/exif:ColorSpace&gt;".
        /// </summary>
        public static void SetColorSpace(ref byte[] data, int colorSpace)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                MemoryStream ms = new MemoryStream(data);
                using (TextReader tr = new StreamReader(ms))
                {
                    String s;
                    while ((s = tr.ReadLine()) != null)
                    {
                        s = s.Trim();
                        if ((s.Length >= 17) && (s.Substring(0, 17) == "<exif:ColorSpace>"))
                        {
                            s = string.Format("<exif:ColorSpace>{0}</exif:ColorSpace>", colorSpace);
                        }
                        sb.AppendLine(s);
                    }
                }

                ms = new MemoryStream();
                using (TextWriter tw = new StreamWriter(ms))
                {
                    tw.Write(sb.ToString());
                }

                data = ms.ToArray();
            }
            catch
            { }
        }
    }
}
