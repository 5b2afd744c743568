/*
 * Builds images on disk and opens them in a real MainForm through Window.Open: camera JPEGs tagged
 * by exiftool, PNGs, LibTiff TIFFs, a DNG and a Radiance file. The tests then inspect Static.HDR,
 * the Master held by the form, and the saved files. Saves go through the form's SaveImage handler,
 * with the target path preset in its save dialog. Static save options and Settings.Default are set
 * before the call that reads them. Saved files are checked through LibTiff, FirstQuantizer and
 * exiftool, while Editor and Recorded capture the path the program hands to an external editor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BitMiracle.LibTiff.Classic;
using WELLEVIK;
using WELLEVIK.GUI;
using Xunit;
using static WELLEVIK.Tests.Window;

namespace WELLEVIK.Tests
{
    /// <summary>
    /// Open, merge, save, rotate, the command line and RAW files (jobs 5, 8-11, 14, 15, 21) through the main
    /// window's own handlers and Master.
    /// </summary>
    public class MasterTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so TempDir is called once per test and that
        /// test's images go into the folder it returns.
        /// </summary>
        readonly string _Dir = CoreTests.TempDir();

        public void Dispose()
        {
            Window.Reset();
        }

        /// <summary>
        /// The form keeps its Master in _Master. After a cancelled open the tests expect it to be
        /// null.
        /// </summary>
        static Master MasterOf(MainForm form)
        {
            return Get<Master>(form, "_Master");
        }

        /// <summary>
        /// The file name is preset in the form's save dialog, and then SaveImage runs with false.
        /// Its bool result is returned, and the tests expect true when the file was written.
        /// </summary>
        static bool Save(MainForm form, string path)
        {
            Get<SaveFileDialog>(form, "_SaveFileDialog").FileName = path;
            return (bool)Call(form, "SaveImage", false);
        }

        /// <summary>
        /// A textured scene (squares of several greys and colours) brightened by a factor and moved right and down
        /// by dx, dy pixels, as a JPEG with camera EXIF.
        /// </summary>
        internal static string Exposure(string dir, string name, float factor, int dx = 0, int dy = 0)
        {
            // The image is 160 by 120 RGB, and the scene is brightened by the factor and shifted
            // by dx and dy.
            string file = Path.Combine(dir, name);
            using (Bitmap bitmap = new Bitmap(160, 120, PixelFormat.Format24bppRgb))
            {
                for (int y = 0; y < 120; y++)
                    for (int x = 0; x < 160; x++)
                    {
                        // v changes in 8-pixel squares and stays within 20..219. Shifted source
                        // coordinates are clamped at zero, so the columns and rows uncovered by a
                        // shift repeat the edge.
                        int sx = Math.Max(0, x - dx), sy = Math.Max(0, y - dy), v = ((sx / 8 * 37 + sy / 8 * 91) % 200) + 20;
                        // Channels are clipped at 255, and green is scaled by 0.6 in every other
                        // 16-pixel column. For example, pixel (0,0) with factor 2 has v 20 and
                        // becomes red 40, green 24, and blue (235 × 2 × 0.8 = 376) clipped to 255.
                        bitmap.SetPixel(x, y, Color.FromArgb(Math.Min(255, (int)(v * factor)), Math.Min(255, (int)(v * factor * ((sx / 16) % 2 == 0 ? 0.6f : 1))), Math.Min(255, (int)((255 - v) * factor * 0.8f))));
                    }
                bitmap.Save(file, ImageFormat.Jpeg);
            }
            // These camera tags are what the save tests later expect to find copied into their
            // outputs.
            CoreTests.Run("exiftool", "-q -overwrite_original -Make=TestCam -Model=M1 -ExposureTime=1/125 -FNumber=8 \"" + file + "\"");
            return file;
        }

        string Exposure(string name, float factor)
        {
            return Exposure(this._Dir, name, factor);
        }

        string[] Exposures()
        {
            // The three exposures have factors 0.5, 1 and 2 of the same scene.
            return new[] { Exposure("a.jpg", 0.5f), Exposure("b.jpg", 1f), Exposure("c.jpg", 2f) };
        }

        internal static Tiff ReadTiff(string file, out int bits)
        {
            // The file is opened for reading and the caller disposes it. bits is the first value
            // of BITSPERSAMPLE.
            Tiff tiff = Tiff.Open(file, "r");
            bits = tiff.GetField(TiffTag.BITSPERSAMPLE)[0].ToInt();
            return tiff;
        }

        /// <summary>
        /// The first entry of a JPEG's first quantization table: libjpeg scales its base value 16 by 200 - 2 *
        /// quality percent (5000 / quality below 50).
        /// </summary>
        internal static int FirstQuantizer(string file)
        {
            byte[] jpeg = File.ReadAllBytes(file);
            // The search starts at offset 2, after the two-byte start marker. Each segment is an
            // FF marker followed by a big-endian length that counts itself, so the next marker is
            // at dqt + 2 + length.
            int dqt = 2;
            while (!(jpeg[dqt] == 0xFF && jpeg[dqt + 1] == 0xDB))
                dqt += 2 + (jpeg[dqt + 2] << 8 | jpeg[dqt + 3]);
            // After the marker and the length, dqt + 4 holds the precision and table id, and dqt +
            // 5 is the first entry of an 8-bit table.
            return jpeg[dqt + 5];
        }

        /// <summary>
        /// A shell script standing in for an external editor: it writes its first argument into record.
        /// </summary>
        internal static string Editor(string dir, string record)
        {
            string editor = Path.Combine(dir, "editor.sh");
            File.WriteAllText(editor, "#!/bin/sh\necho \"$1\" > '" + record + "'\n");
            CoreTests.Run("chmod", "+x \"" + editor + "\"");
            return editor;
        }

        /// <summary>
        /// Waits up to five seconds for a started process to write file, then reads it.
        /// </summary>
        internal static string Recorded(string file)
        {
            // The file is polled 100 times every 50 ms. If it never appears, ReadAllText throws
            // and the test fails.
            for (int i = 0; i < 100 && !File.Exists(file); i++)
                System.Threading.Thread.Sleep(50);
            return File.ReadAllText(file).Trim();
        }

        /// <summary>
        /// The sRGB code of a linear value, clipped to 0..255.
        /// </summary>
        internal static int Srgb(float linear)
        {
            // Values above 1 are clipped, and the value then follows the sRGB curve, linear below
            // 0.0031308. For example, 0.25 gives about 0.537, which is code 137.
            float v = Math.Min(1f, linear);
            return (int)Math.Round(255 * (v <= 0.0031308f ? 12.92f * v : 1.055f * Math.Pow(v, 1 / 2.4) - 0.055f));
        }

        /// <summary>
        /// Three grey exposures, four times apart, of a scene of a dark pair (left), a bright pair and two mid-tones
        /// (strips on the right): the short one loses the dark pair to black, the others the bright pair to white.
        /// Merged, both pairs keep their difference.
        /// </summary>
        [Fact]
        public void OpenImagesMergesThreeExposures()
        {
            // The scene is taken at exposures 1, 4 and 16. The dark pair 0.0002 and 0.0004 gives
            // codes 1 and 1 at exposure 1, but about 11 and 19 at exposure 16. The bright pair
            // 0.25 and 0.5 gives 137 and 188 at exposure 1, but 255 and 255 at exposures 4 and 16.
            float[] scene = { 0.0002f, 0.0004f, 0.25f, 0.5f, 0.05f, 0.01f };
            // Regions pair with scene values by position. The left half is split into the dark
            // pair on top and the bright pair below, and the right half holds four strips of 30
            // rows.
            Rectangle[] regions = { new Rectangle(0, 0, 80, 60), new Rectangle(0, 60, 80, 60), new Rectangle(80, 0, 80, 30), new Rectangle(80, 30, 80, 30), new Rectangle(80, 60, 80, 30), new Rectangle(80, 90, 80, 30) };
            List<string> files = new List<string>();
            foreach (float exposure in new[] { 1f, 4f, 16f })
            {
                int[] codes = scene.Select(l => Srgb(l * exposure)).ToArray();
                files.Add(Path.Combine(_Dir, "x" + exposure + ".png"));
                using (Bitmap bitmap = new Bitmap(160, 120, PixelFormat.Format24bppRgb))
                {
                    using (Graphics g = Graphics.FromImage(bitmap))
                        for (int i = 0; i < scene.Length; i++)
                            using (SolidBrush brush = new SolidBrush(Color.FromArgb(codes[i], codes[i], codes[i])))
                                g.FillRectangle(brush, regions[i]);
                    bitmap.Save(files.Last(), ImageFormat.Png);
                }
            }

            Window.Show(null, (form, dialogs) =>
            {
                // Opening all three files at once merges them into one 160 by 120 image.
                Window.Open(form, files.ToArray());

                Assert.Equal(new Size(160, 120), Static.HDR.Size);
                Assert.Empty(dialogs.Boxes);
                // Seen without a preset's look (black point, local contrast), which would hide the dark pair.
                Parameters.SetValues(Parameters.Neutral);
                Static.HDR.UpdateThumbnail();
                Bitmap merged = Static.HDR.ThumbnailBitmap;
                // The centre of each region is scaled from 160 by 120 to the thumbnail's size. For
                // example, region 0 has its centre at (40,30).
                Color[] seen = regions.Select(r => merged.GetPixel((r.Left + r.Width / 2) * merged.Width / 160, (r.Top + r.Height / 2) * merged.Height / 120)).ToArray();
                // In each pair, the brighter member's Sum must exceed the darker member's Sum by
                // more than 9.
                Assert.True(ImagePanelTests.Sum(seen[1]) > ImagePanelTests.Sum(seen[0]) + 9, "dark pair (of " + string.Join(" ", seen.Select(ImagePanelTests.Sum)) + ") " + seen[0] + " " + seen[1]);
                Assert.True(ImagePanelTests.Sum(seen[3]) > ImagePanelTests.Sum(seen[2]) + 9, "bright pair " + seen[2] + " " + seen[3]);
            });
        }

        [Fact]
        public void SaveWritesSixteenBitTiffWithProfileAndExif()
        {
            Window.Show(null, (form, dialogs) =>
            {
                Window.Open(form, Exposures());
                // The static option is set before the save reads it, so the TIFF is written with
                // 16 bits per sample.
                SaveTiffImage.Tiff16 = true;
                string file = Path.Combine(_Dir, "out.tif");

                Assert.True(Save(form, file));

                int bits;
                using (Tiff tiff = ReadTiff(file, out bits))
                {
                    Assert.Equal(16, bits);
                    Assert.Equal(160, tiff.GetField(TiffTag.IMAGEWIDTH)[0].ToInt());
                    // The second value of the ICC tag holds the profile bytes. An ICC profile
                    // header carries the signature "acsp" at byte 36.
                    byte[] icc = tiff.GetField(TiffTag.ICCPROFILE)[1].GetBytes();
                    Assert.Equal("acsp", System.Text.Encoding.ASCII.GetString(icc, 36, 4));
                    byte[] line = new byte[tiff.ScanlineSize()];
                    // Row 60, the middle row of 120, must not be all zero bytes.
                    tiff.ReadScanline(line, 60);
                    Assert.Contains(line, b => b != 0);
                }
                Assert.Contains("TestCam", CoreTests.Run("exiftool", "-s -Make \"" + file + "\""));
            });
        }

        [Fact]
        public void SaveWritesJpegAtTheChosenQualityWithTheSourceExif()
        {
            Window.Show(null, (form, dialogs) =>
            {
                // Sources with an sRGB profile, saved without conversion, keep ColorSpace sRGB.
                string[] files = Exposures();
                string icc = Path.Combine(_Dir, "sRGB.icc");
                // The built-in sRGB profile is written to a file, and exiftool embeds that file in
                // all three sources.
                File.WriteAllBytes(icc, ICC.sRGB_IEC61966_2_1.Data);
                CoreTests.Run("exiftool", "-q -overwrite_original \"-ICC_Profile<=" + icc + "\" \"" + string.Join("\" \"", files) + "\"");
                Window.Open(form, files);
                SaveJpegImage.Quality = 70;
                SaveJpegImage.ConvertProfile = false;
                string file = Path.Combine(_Dir, "out.jpg");

                Assert.True(Save(form, file));

                // At quality 70, the scale is 200 - 140 = 60, so the expected first entry is (16 ×
                // 60 + 50) / 100 = 10.
                Assert.Equal((16 * (200 - 2 * 70) + 50) / 100, FirstQuantizer(file));
                // The Software tag is expected to carry the program name, while the other tags
                // come from the sources.
                string tags = CoreTests.Run("exiftool", "-s -Make -Model -ExposureTime -ColorSpace -Software \"" + file + "\"");
                Assert.Contains("TestCam", tags);
                Assert.Contains("1/125", tags);
                Assert.Contains("sRGB", tags);
                Assert.Contains(Program.Name, tags);
            });
        }

        [Fact]
        public void BrivavikFileReopensWithPixelsParametersAndMasks()
        {
            Window.Show(null, (form, dialogs) =>
            {
                Window.Open(form, Exposures());
                // The current brightness is set to 33, and a mask with brightness 80 is added and
                // filled. CurrentParameters is cloned from the current state before both saves.
                Parameters.Current.Brightness = 33;
                Parameters mask = new Parameters(1, 1) { Brightness = 80 };
                Parameters.Masks.Add(mask);
                Static.HDR.FillMask(0, 0, 0, 1, false, true);
                Static.CurrentParameters = Parameters.Current.Clone();
                string native = Path.Combine(_Dir, "out.brivavik"), before = Path.Combine(_Dir, "before.tif"), after = Path.Combine(_Dir, "after.tif");
                Assert.True(Save(form, native));
                // The before file is the 16-bit rendering of the state that the native file was
                // saved with.
                Assert.True(MasterOf(form).Save(before, ImageType.Tiff16Bits, 0, false, Static.CurrentParameters));

                // The masks are cleared first, so a mask found after reopening can only have come
                // from the native file.
                Parameters.Masks.Clear();
                Window.Open(form, native);

                Master master = MasterOf(form);
                Assert.Equal(ImageType.Brivavik, master.ImageType);
                Assert.Equal(33, master.Parameters.Brightness);
                Assert.Equal(80, master.Parameters.LocalMasks[0].Brightness);
                Assert.Equal(33, Parameters.Current.Brightness);
                Assert.Contains(Parameters.Masks, m => m.Brightness == 80);
                Assert.True(master.Save(after, ImageType.Tiff16Bits, 0, false, master.Parameters));
                // Both renderings must have the same byte length and equal rows at 0, 7, 14 and so
                // on up to 119.
                Assert.Equal(File.ReadAllBytes(before).Length, File.ReadAllBytes(after).Length);
                using (Tiff a = Tiff.Open(before, "r"))
                using (Tiff b = Tiff.Open(after, "r"))
                {
                    byte[] la = new byte[a.ScanlineSize()], lb = new byte[b.ScanlineSize()];
                    for (int y = 0; y < 120; y += 7)
                    {
                        a.ReadScanline(la, y);
                        b.ReadScanline(lb, y);
                        Assert.Equal(la, lb);
                    }
                }
            });
        }

        /// <summary>
        /// Which corner of the rendered thumbnail is the brightest: "TL", "TR", "BR" or "BL".
        /// </summary>
        static string BrightCorner()
        {
            // The corners are sampled one eighth in from each edge. For a 160 by 120 thumbnail,
            // those points are (20,15) and (140,105).
            Bitmap t = Static.HDR.ThumbnailBitmap;
            int l = t.Width / 8, r = t.Width * 7 / 8, u = t.Height / 8, d = t.Height * 7 / 8;
            Dictionary<string, Color> corners = new Dictionary<string, Color> { { "TL", t.GetPixel(l, u) }, { "TR", t.GetPixel(r, u) }, { "BR", t.GetPixel(r, d) }, { "BL", t.GetPixel(l, d) } };
            // The corner with the highest Sum is the answer.
            return corners.OrderByDescending(c => ImagePanelTests.Sum(c.Value)).First().Key;
        }

        /// <summary>
        /// A white patch in the top left corner goes where each turn or flip takes it: rotating right or left
        /// and flipping horizontally or vertically each leave it in a different corner.
        /// </summary>
        [Fact]
        public void RotateAndFlipMoveTheImageTheirWay()
        {
            Window.Show(null, (form, dialogs) =>
            {
                // The test image is a 160 by 120 dark grey picture with a 40 by 30 white patch in
                // the top left corner.
                string file = Path.Combine(_Dir, "corner.png");
                using (Bitmap bitmap = new Bitmap(160, 120, PixelFormat.Format24bppRgb))
                {
                    using (Graphics g = Graphics.FromImage(bitmap))
                    {
                        g.Clear(Color.FromArgb(60, 60, 60));
                        g.FillRectangle(Brushes.White, 0, 0, 40, 30);
                    }
                    bitmap.Save(file, ImageFormat.Png);
                }
                Window.Open(form, file);
                Assert.Equal("TL", BrightCorner());

                // A right turn moves the patch to TR and swaps the size. A vertical flip then
                // moves it to BR, and a horizontal flip moves it to BL. A left turn moves BL to BR
                // and restores 160 by 120.
                Call(form, "_RotateRightItem_ItemClick", null, null);
                Assert.Equal(new Size(120, 160), Static.HDR.Size);
                Assert.Equal("TR", BrightCorner());
                Call(form, "_FlipVerticalItem_ItemClick", null, null);
                Assert.Equal("BR", BrightCorner());
                Call(form, "_FlipHorizontalItem_ItemClick", null, null);
                Assert.Equal("BL", BrightCorner());
                Call(form, "_RotateLeftItem_ItemClick", null, null);
                Assert.Equal(new Size(160, 120), Static.HDR.Size);
                Assert.Equal("BR", BrightCorner());
            });
        }

        [Fact]
        public void CancelledBuildLeavesNoImage()
        {
            Window.Show(null, (form, dialogs) =>
            {
                // With Cancel set on the dialog recorder, the open is cancelled, and no image, no
                // Master and no message box may remain.
                dialogs.Cancel = true;

                Window.Open(form, Exposures());

                Assert.Null(Static.HDR);
                Assert.Null(MasterOf(form));
                Assert.Empty(dialogs.Boxes);
            });
        }

        [Fact]
        public void CommandLineWritesItsOutputAndStartsTheEditor()
        {
            Window.Show(null, (form, dialogs) =>
            {
                string record = Path.Combine(_Dir, "editor.txt"), output = Path.Combine(_Dir, "cmd.tif"), editor = Editor(_Dir, record);
                string[] files = Exposures();
                // -x2 halves the 160 by 120 merge to 80 by 60, and -dramatic selects the preset
                // named Dramatic. -o names the output, and -ee names the editor that is started on
                // it.
                Program.Args = new List<string> { "-tiff16", "-x2", "-dramatic", "-o", output, "-ee", editor, files[0], files[1], files[2] };

                // The order is as the timers would run it. timer3 reads the arguments, timer1
                // opens the images, and the save item writes the output and starts the editor with
                // the output path as the editor's first argument.
                Call(form, "timer3_Tick", null, EventArgs.Empty);
                Call(form, "timer1_Tick", null, EventArgs.Empty);
                Call(form, "_SaveImageItem_ItemClick", null, null);

                Assert.Equal(new Size(80, 60), Static.HDR.Size);
                Assert.Equal("Dramatic", Parameters.Current.Name);
                int bits;
                using (Tiff tiff = ReadTiff(output, out bits))
                    Assert.Equal(16, bits);
                // The script wrote its first argument to the record file, which must be the output
                // path.
                Assert.Equal(output, Recorded(record));
            });
        }

        [Fact]
        public void CommandLineErrorIsShownAndOpensNothing()
        {
            Window.Show(null, (form, dialogs) =>
            {
                // An unknown option makes timer3 show one message box, recorded as the program
                // name, and leaves timer1 disabled, so nothing is opened.
                Program.Args = new List<string> { "-bogus", Exposure("a.jpg", 1f) };

                Call(form, "timer3_Tick", null, EventArgs.Empty);

                Assert.Equal(new[] { Program.Name }, dialogs.Boxes);
                Assert.False(Get<System.Windows.Forms.Timer>(form, "timer1").Enabled);
            });
        }

        [Fact]
        public void UnreadableFileIsReportedWithoutImage()
        {
            Window.Show(null, (form, dialogs) =>
            {
                string bad = Path.Combine(_Dir, "bad.jpg");
                // The file has a .jpg name but holds plain text.
                File.WriteAllText(bad, "not an image");

                Window.Open(form, bad);

                Assert.Null(Static.HDR);
                // The failure shows one box with the image-creation label and leaves no image.
                Assert.Equal(new[] { Language.Current.CreateImageLabel }, dialogs.Boxes);
            });
        }

        [Fact]
        public void OrientationTagTurnsTheImageUprightAndIsReset()
        {
            Window.Show(null, (form, dialogs) =>
            {
                string file = Exposure("turned.jpg", 1f);
                // EXIF orientation 6 marks a picture stored turned a quarter, so the 160 by 120
                // file opens as 120 by 160. The saved copy carries orientation 1, so viewers do
                // not turn it again.
                CoreTests.Run("exiftool", "-q -overwrite_original -Orientation#=6 \"" + file + "\"");
                Window.Open(form, file);
                Assert.Equal(new Size(120, 160), Static.HDR.Size);

                string output = Path.Combine(_Dir, "upright.jpg");
                Assert.True(Save(form, output));

                Assert.Equal("1", CoreTests.Run("exiftool", "-s -s -s -Orientation# \"" + output + "\"").Trim());
            });
        }

        /// <summary>
        /// A linear DNG (three 16-bit samples per pixel) of a reddish ramp, brighter to the right, developed by dcraw
        /// into the colour space of the settings: the same red is less saturated in the wider ProPhoto space.
        /// </summary>
        [Fact]
        public void RawIsDevelopedIntoTheSettingsColourSpace()
        {
            Window.Show(null, (form, dialogs) =>
            {
                string file = Path.Combine(_Dir, "raw.dng");
                using (Tiff tiff = Tiff.Open(file, "w"))
                {
                    tiff.SetField(TiffTag.SUBFILETYPE, 0);
                    tiff.SetField(TiffTag.IMAGEWIDTH, 64);
                    tiff.SetField(TiffTag.IMAGELENGTH, 48);
                    tiff.SetField(TiffTag.BITSPERSAMPLE, 16);
                    tiff.SetField(TiffTag.SAMPLESPERPIXEL, 3);
                    tiff.SetField(TiffTag.PHOTOMETRIC, (Photometric)34892);
                    tiff.SetField(TiffTag.PLANARCONFIG, PlanarConfig.CONTIG);
                    tiff.SetField(TiffTag.ROWSPERSTRIP, 48);
                    tiff.SetField(TiffTag.MAKE, "TestCam");
                    tiff.SetField(TiffTag.DNGVERSION, new byte[] { 1, 4, 0, 0 });
                    tiff.SetField(TiffTag.UNIQUECAMERAMODEL, "TestCam R");
                    // The colour matrix is the identity, so the camera values are taken as they
                    // are.
                    tiff.SetField(TiffTag.COLORMATRIX1, 9, new float[] { 1, 0, 0, 0, 1, 0, 0, 0, 1 });
                    // A row is 64 pixels × 3 samples × 2 bytes, which is 384 bytes.
                    byte[] line = new byte[64 * 6];
                    for (int y = 0; y < 48; y++)
                    {
                        for (int x = 0; x < 64; x++)
                            for (int c = 0; c < 3; c++)
                                BitConverter.GetBytes((ushort)((4000 + x * 800) / (c == 0 ? 1 : 3))).CopyTo(line, x * 6 + c * 2);
                        tiff.WriteScanline(line, y);
                    }
                }
                // For one colour space, the function opens the DNG and checks that the size and
                // type are right, that the profile is that space's profile, and that the right
                // side is brighter. It then returns 1 - max(G,B)/R at the centre pixel (32,24).
                Func<ColorSpace, float> saturation = space =>
                {
                    Settings.Default.RAWColorSpace = space;
                    Window.Open(form, file);
                    Assert.Equal(new Size(64, 48), Static.HDR.Size);
                    Assert.Equal(ImageType.Tiff16Raw, MasterOf(form).ImageType);
                    Assert.Equal((space == ColorSpace.sRGB ? ICC.sRGB_IEC61966_2_1 : ICC.ProPhoto).Data, MasterOf(form).ColorProfileData);
                    Bitmap thumbnail = Static.HDR.ThumbnailBitmap;
                    Assert.True(ImagePanelTests.Sum(thumbnail.GetPixel(thumbnail.Width - 4, 24)) > ImagePanelTests.Sum(thumbnail.GetPixel(4, 24)) + 60, "brighter to the right");
                    ColorRGB c = Static.HDR.GetWhiteColor(32, 24).Value;
                    Assert.True(c.R > c.G && c.R > c.B, "red: " + c.R + " " + c.G + " " + c.B);
                    return 1 - Math.Max(c.G, c.B) / c.R;
                };

                float srgb = saturation(ColorSpace.sRGB), prophoto = saturation(ColorSpace.ProPhoto);
                // The same red must come out more saturated in sRGB than in ProPhoto, by more than
                // 0.03.
                Assert.True(srgb > prophoto + 0.03f, "sRGB " + srgb + ", ProPhoto " + prophoto);
            });
        }

        [Fact]
        public void SixteenBitTiffAndRadianceFilesOpen()
        {
            Window.Show(null, (form, dialogs) =>
            {
                string tif = Path.Combine(_Dir, "in16.tif");
                using (Tiff tiff = Tiff.Open(tif, "w"))
                {
                    tiff.SetField(TiffTag.IMAGEWIDTH, 40);
                    tiff.SetField(TiffTag.IMAGELENGTH, 30);
                    tiff.SetField(TiffTag.BITSPERSAMPLE, 16);
                    tiff.SetField(TiffTag.SAMPLESPERPIXEL, 3);
                    tiff.SetField(TiffTag.PHOTOMETRIC, Photometric.RGB);
                    tiff.SetField(TiffTag.PLANARCONFIG, PlanarConfig.CONTIG);
                    // A row is 40 pixels × 3 samples × 2 bytes, which is 240 bytes.
                    byte[] line = new byte[40 * 6];
                    for (int y = 0; y < 30; y++)
                    {
                        for (int x = 0; x < line.Length; x += 2)
                            BitConverter.GetBytes((ushort)(x * 250)).CopyTo(line, x);
                        tiff.WriteScanline(line, y);
                    }
                }
                Window.Open(form, tif);
                Assert.Equal(new Size(40, 30), Static.HDR.Size);
                Assert.Equal(ImageType.TIFF16, MasterOf(form).ImageType);

                // Radiance RGBE, flat scanlines: a mantissa byte per channel and a shared exponent.
                string hdr = Path.Combine(_Dir, "in.hdr");
                using (BinaryWriter writer = new BinaryWriter(File.Create(hdr)))
                {
                    // After the format line and the blank line that ends the header, "-Y 20 +X 30"
                    // gives 20 rows of 30 pixels, which opens as 30 by 20.
                    writer.Write(System.Text.Encoding.ASCII.GetBytes("#?RADIANCE\nFORMAT=32-bit_rle_rgbe\n\n-Y 20 +X 30\n"));
                    for (int i = 0; i < 20 * 30; i++)
                        writer.Write(new byte[] { (byte)(100 + i % 100), 128, 60, (byte)(128 + i % 4) });
                }
                Window.Open(form, hdr);
                Assert.Equal(new Size(30, 20), Static.HDR.Size);
                Assert.Equal(ImageType.HDR, MasterOf(form).ImageType);
                // The load dialog's profile (built-in sRGB first) becomes the image's profile.
                Assert.Equal(ICC.sRGB_IEC61966_2_1.Data, MasterOf(form).ColorProfileData);
            });
        }
    }
}
