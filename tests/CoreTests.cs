using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using WELLEVIK;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WELLEVIK.Tests
{
    /// <summary>
    /// The core library's jobs the window tests don't reach the same way: command line, file types and EXIF.
    /// </summary>
    public class CoreTests
    {
        internal static string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "wellevik-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// A small JPEG with camera EXIF tags written by exiftool.
        /// </summary>
        internal static string CameraJpeg(string dir, string name)
        {
            string file = Path.Combine(dir, name);
            using (Bitmap bitmap = new Bitmap(32, 24))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                    g.FillRectangle(Brushes.SteelBlue, 0, 0, 32, 24);
                bitmap.Save(file, ImageFormat.Jpeg);
            }
            Run("exiftool", "-q -overwrite_original -Make=Canon -Model=\"EOS 5D\" -FNumber=8 -ExposureTime=0.008 -ISO=200 -FocalLength=50 -Artist=Ann -Orientation#=6 \"" + file + "\"");
            return file;
        }

        internal static string Run(string program, string arguments)
        {
            var process = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true });
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return output;
        }

        [Fact]
        public void CommandLineReadsOptionsAndNamesTheOutput()
        {
            string dir = TempDir();
            string a = Path.Combine(dir, "a.jpg"), b = Path.Combine(dir, "b.jpg");
            CommandLine command = new CommandLine(new[] { "-da", "-pm", "-tiff16", "-x2", "-n3", "-night", b, a });

            Assert.True(command.Commands);
            Assert.False(command.Align);
            Assert.True(command.Deghosting);
            Assert.True(command.PanoramaMode);
            Assert.True(command.Tiff && command.Tiff16);
            Assert.Equal(2, command.Resize);
            Assert.Equal(3, command.NoiseReduction);
            Assert.Equal(CommandLine.Preset.Night, command.Parameters);
            Assert.Equal(new List<string> { a, b }, command.Files);
            Assert.Equal(Path.Combine(dir, "b-HDR(2)_Night.tif"), command.OutputFilePath);
            Assert.False(command.OutputFile);
            // A bare name goes into the last input's folder and takes the output format's extension.
            Assert.Equal(Path.Combine(dir, "out.tif"), command.GetOutputFilePath("out.jpg"));
        }

        [Fact]
        public void CommandLineReportsErrorsAndStopsAtAnHdrFile()
        {
            Assert.Equal("Wrong parameter.", new CommandLine(new[] { "-zz", "a.jpg" }).Error);
            Assert.Equal("External editor not found.", new CommandLine(new[] { "-ee", "/no/such/editor", "a.jpg" }).Error);

            string dir = TempDir();
            CommandLine command = new CommandLine(new[] { Path.Combine(dir, "a.hdr"), Path.Combine(dir, "b.jpg") });
            Assert.Null(command.Error);
            Assert.Single(command.Files);
            // One file alone can't be aligned or deghosted.
            Assert.False(command.Align || command.Deghosting);
            Assert.Equal(Path.Combine(dir, "a-HDR(1)_Default.jpg"), command.OutputFilePath);
        }

        [Fact]
        public void TypesSortFilesByExtension()
        {
            string[] files = { "a.JPG", "b.jpeg", "c.tif", "d.TIFF", "e.cr2", "f.nef", "g.hdr", "h.exr", "i.brivavik", "j.png" };

            Assert.Equal(new[] { "a.JPG", "b.jpeg" }, Types.GetFiles(files, ImageType2.JPEG));
            Assert.Equal(new[] { "c.tif", "d.TIFF" }, Types.GetFiles(files, ImageType2.TIFF));
            Assert.Equal(new[] { "e.cr2", "f.nef" }, Types.GetFiles(files, ImageType2.RAW));
            Assert.Equal(new[] { "g.hdr", "h.exr" }, Types.GetFiles(files, ImageType2.HDR));
            Assert.Equal(new[] { "i.brivavik" }, Types.GetFiles(files, ImageType2.BRIVAVIK));
        }

        [Fact]
        public void ExifIsReadFromAJpegAndSurvivesToArray()
        {
            string file = CameraJpeg(TempDir(), "camera.jpg");

            Exif exif = new Exif(file, true);
            Exif copy = Exif.FromArray(exif.ToArray());

            foreach (Exif e in new[] { exif, copy })
            {
                Assert.Equal("Canon", e.CameraMaker);
                Assert.Equal("EOS 5D", e.CameraModel);
                Assert.Equal("Ann", e.Artist);
                Assert.Equal((ushort?)200, e.ISO);
                Assert.Equal((125UL << 32) + 1, e.ExposureTime.Value);
            }
            Assert.Equal("1/125", exif.ExposureTime.ToString());
        }
    }
}
