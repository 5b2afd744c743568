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
    /// The core library's jobs the window tests don't reach the same way: command line, file types, EXIF, and the
    /// calls with no window of their own (job 40): hue curve resampling and image sharpening.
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
            // A closing -o with no name keeps every file.
            Assert.Equal(new List<string> { a, b }, new CommandLine(new[] { b, a, "-o" }).Files);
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

            Assert.Equal(new[] { "a.JPG", "b.jpeg" }, Types.GetFiles(files, InputFormat.JPEG));
            Assert.Equal(new[] { "c.tif", "d.TIFF" }, Types.GetFiles(files, InputFormat.TIFF));
            Assert.Equal(new[] { "e.cr2", "f.nef" }, Types.GetFiles(files, InputFormat.RAW));
            Assert.Equal(new[] { "g.hdr", "h.exr" }, Types.GetFiles(files, InputFormat.HDR));
            Assert.Equal(new[] { "i.brivavik" }, Types.GetFiles(files, InputFormat.BRIVAVIK));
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

            // A negative bias printed as a fraction, two seconds printed as "2", and an altitude with no reference
            // printed before the position.
            Run("exiftool", "-q -overwrite_original -ExposureCompensation=-1/3 -ExposureTime=2 -GPSAltitude=120 -GPSLatitude=52.37 -GPSLatitudeRef=N \"" + file + "\"");
            exif = new Exif(file, true);
            Assert.Equal("-0.3", exif.ExposureBias.ToString());
            Assert.Equal("2/1", exif.ExposureTime.ToString());
            Assert.Equal("120", exif.GPSAltitude.ToString());
            Assert.Equal("N", exif.GPSLatitudeRef);
        }

        /// <summary>
        /// Hue chart points become triangular bumps over the hue circle, resampled to 360 values.
        /// </summary>
        [Fact]
        public void ResampleTurnsHuePointsIntoBumpsAroundTheCircle()
        {
            // Radius 50 spreads a point over 51 * 180 / 101 = 90 degrees on either side.
            float[] hues = new float[360];
            ResamplingService.Resample(new List<PointLCH> { new PointLCH(180, 50f, 50) }, hues);
            Assert.Equal(50f, hues[180], 1);
            Assert.True(hues[120] < hues[150] && hues[150] < hues[180]);
            Assert.True(Math.Abs(hues[150] - hues[210]) < 1.5f);
            Assert.All(new[] { 0, 85, 275, 359 }, h => Assert.Equal(0f, hues[h]));

            // A point near 0 reaches past it to the end of the circle.
            ResamplingService.Resample(new List<PointLCH> { new PointLCH(10, -40f, 20) }, hues);
            Assert.Equal(-40f, hues[10], 1);
            Assert.True(hues[350] < -10);
            Assert.Equal(0f, hues[60]);
            Assert.Equal(0f, hues[320]);

            // With a last point at 360 there is no leading point for a first bump below 0 to replace.
            ResamplingService.Resample(new List<PointLCH> { new PointLCH(10, -40f, 20), new PointLCH(360, 30f, 10) }, hues);
            Assert.Equal(-40f, hues[10], 0);
        }

        /// <summary>
        /// Sharpening steepens an edge (a dip before it, a peak after it) and leaves flat areas alone; GetImage
        /// cuts out its configuration's crop, each channel sharpened when asked.
        /// </summary>
        [Fact]
        public void SharpenSteepensEdgesAndGetImageCropsAndSharpens()
        {
            byte[,] plane = new byte[20, 20];
            for (int y = 0; y < 20; y++)
                for (int x = 0; x < 20; x++)
                    plane[y, x] = (byte)(x < 10 ? 100 : 150);
            byte[,] sharp = ImageEx.Sharpen(plane, 20, 20, 1f);
            for (int y = 0; y < 20; y++)
            {
                Assert.True(sharp[y, 9] < 100 && sharp[y, 10] > 150);
                Assert.Equal(100, sharp[y, 0]);
                Assert.Equal(150, sharp[y, 19]);
            }

            Color left = Color.FromArgb(100, 60, 30), right = Color.FromArgb(150, 110, 80);
            using (Bitmap source = new Bitmap(40, 30, PixelFormat.Format24bppRgb))
            {
                using (Graphics g = Graphics.FromImage(source))
                using (SolidBrush brush = new SolidBrush(right))
                {
                    g.Clear(left);
                    g.FillRectangle(brush, 20, 0, 20, 30);
                }
                Configuration crop = new Configuration { Crop = new Rectangle(10, 5, 20, 10) };
                using (Bitmap plain = ImageEx.GetImage(source, crop, false))
                using (Bitmap sharpened = ImageEx.GetImage(source, crop, true))
                {
                    Assert.Equal(new Size(20, 10), plain.Size);
                    Assert.Equal(left.ToArgb(), plain.GetPixel(9, 5).ToArgb());
                    Assert.Equal(right.ToArgb(), plain.GetPixel(10, 5).ToArgb());
                    Color dip = sharpened.GetPixel(9, 5), peak = sharpened.GetPixel(10, 5);
                    Assert.True(dip.R < left.R && dip.G < left.G && dip.B < left.B, "dip " + dip);
                    Assert.True(peak.R > right.R && peak.G > right.G && peak.B > right.B, "peak " + peak);
                    Assert.Equal(right.ToArgb(), sharpened.GetPixel(19, 5).ToArgb());
                }
            }
        }
    }
}
