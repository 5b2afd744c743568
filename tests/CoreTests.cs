using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using WELLEVIK;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WELLEVIK.Tests
{
    /// <summary>
    /// The core library's jobs: command line, file types, presets, parameters, settings, language, EXIF and ExifTool.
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
        public void UserPresetsArePersistedToPresets2Xml()
        {
            string[] builtIn = { "Default", "Dramatic", "Interior", "LDR", "Natural", "Neutral", "Night", "Soft" };
            Assert.Subset(new HashSet<string>(Parameters.PresetsList.Select(p => p.Name)), new HashSet<string>(builtIn));

            Parameters mine = Parameters.Dramatic.Clone();
            mine.Name = "Mine " + Guid.NewGuid().ToString("N");
            mine.User = true;
            Parameters.AddPreset(mine);
            Assert.Contains(mine.Name, SavedPresetNames());

            Parameters.RemovePreset(mine);
            Assert.DoesNotContain(mine.Name, SavedPresetNames());
            Assert.DoesNotContain(mine, Parameters.PresetsList);
        }

        private static List<string> SavedPresetNames()
        {
            string file = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "/BRIVAVIK-HDR/Presets2.xml";
            using (FileStream stream = File.OpenRead(file))
                return ((List<Parameters>)new XmlSerializer(typeof(List<Parameters>)).Deserialize(stream)).Select(p => p.Name).ToList();
        }

        [Fact]
        public void ParametersRoundTripThroughPrsFilesAndArrays()
        {
            Parameters parameters = Parameters.Night.Clone();
            parameters.Brightness = 17;
            parameters.CurvePoints = new List<PointC> { new PointC(0, 0), new PointC(0.5f, 0.7f), new PointC(1, 1) };
            string file = Path.Combine(TempDir(), "night.prs");

            parameters.Serialize(file);
            Parameters fromFile = Parameters.Deserialize(file);
            Parameters fromArray = Parameters.FromArray(parameters.ToArray());

            foreach (Parameters copy in new[] { fromFile, fromArray })
            {
                Assert.Equal("Night", copy.Name);
                Assert.Equal(17, copy.Brightness);
                Assert.Equal(parameters.Contrast, copy.Contrast);
                Assert.Equal(0.7f, copy.CurvePoints[1].Y);
            }
            Assert.Null(Parameters.FromArray(new byte[] { 1, 2, 3 }));
        }

        [Fact]
        public void ImageParametersFillTheCurveTables()
        {
            Parameters parameters = new Parameters(2, 2);
            parameters.CurvePointsR = new List<PointC> { new PointC(0, 0), new PointC(0.5f, 0.75f), new PointC(1, 1) };
            ImageParameters image = parameters.ImageParameters;

            int slice = 2 * 65536;
            Assert.Equal(2, image.MaskNumber);
            // Identity curves are only marked, the others tabulated through the spline.
            Assert.Equal(-1, Parameters.SCurveTable[slice]);
            Assert.Equal(0, Parameters.SCurveTableR[slice]);
            Assert.InRange(Parameters.SCurveTableR[slice + 32768], 49000, 49300);
            Assert.Equal(65535, Parameters.SCurveTableR[slice + 65535]);
            for (int x = slice + 1; x < slice + 65536; x += 97)
                Assert.True(Parameters.SCurveTableR[x] >= Parameters.SCurveTableR[x - 1]);
        }

        [Fact]
        public void SettingsAreSavedAndLoaded()
        {
            ColorSpace before = Settings.Default.RAWColorSpace;
            Settings.Default.ExternalEditorPatch = "/usr/bin/gimp-" + Guid.NewGuid().ToString("N");
            Settings.Default.RAWColorSpace = ColorSpace.ProPhoto;
            Settings.Save();

            Settings loaded = Settings.Load();
            Settings.Default.RAWColorSpace = before;
            Settings.Save();
            Assert.Equal(Settings.Default.ExternalEditorPatch, loaded.ExternalEditorPatch);
            Assert.Equal(ColorSpace.ProPhoto, loaded.RAWColorSpace);
        }

        [Fact]
        public void LanguageFilesLoadAndSwitch()
        {
            Assert.Contains(Language.Languages, l => l.UICulture == "en");
            Language german = Language.Languages.Single(l => l.UICulture == "de");
            int raised = 0;
            EventHandler handler = (s, e) => raised++;
            Language.LanguageChangedEvent += handler;
            try
            {
                Language.Set("de");
                Assert.Same(german, Language.Current);
                Assert.Equal("Bild öffnen", Language.Current.OpenImageLabel);
                Assert.Equal(1, raised);

                Language.Set("en");
                Assert.Equal("Open image", Language.Current.OpenImageLabel);
                Assert.Equal(2, raised);
            }
            finally
            {
                Language.LanguageChangedEvent -= handler;
            }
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

        [Fact]
        public void ExifToolCarriesMetadataAndProfileIntoAnotherImage()
        {
            string dir = TempDir();
            string source = CameraJpeg(dir, "source.jpg");
            Run("exiftool", "-q -overwrite_original \"-icc_profile<=" + Program.Path + "/AdobeRGB1998.icc\" \"" + source + "\"");
            string target = Path.Combine(dir, "target.jpg");
            new Bitmap(8, 8).Save(target, ImageFormat.Jpeg);

            byte[] xmp = ExifTool.ReadMetadata(source);
            byte[] icc = ExifTool.ReadICCProfile(source);
            Assert.Equal(File.ReadAllBytes(Program.Path + "/AdobeRGB1998.icc"), icc);
            Assert.Equal(6, ExifTool.GetOrientation(xmp));

            ExifTool.WriteMetadata(xmp, icc, target, Program.Name);

            string tags = Run("exiftool", "-s -s -s -Make -Software \"" + target + "\"");
            Assert.Equal(new[] { "Canon", Program.Name }, tags.Trim().Split('\n'));
            Assert.Equal(icc, ExifTool.ReadICCProfile(target));
        }
    }
}
