using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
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
        readonly string _Dir = CoreTests.TempDir();

        public void Dispose()
        {
            Window.Reset();
        }

        static Master MasterOf(MainForm form)
        {
            return Get<Master>(form, "_Master");
        }

        static bool Save(MainForm form, string path)
        {
            Get<SaveFileDialog>(form, "_SaveFileDialog").FileName = path;
            return (bool)Call(form, "SaveImage", false);
        }

        /// <summary>
        /// A textured scene (squares of several greys and colours) brightened by a factor, as a JPEG
        /// with camera EXIF.
        /// </summary>
        string Exposure(string name, float factor)
        {
            string file = Path.Combine(_Dir, name);
            using (Bitmap bitmap = new Bitmap(160, 120, PixelFormat.Format24bppRgb))
            {
                for (int y = 0; y < 120; y++)
                    for (int x = 0; x < 160; x++)
                    {
                        int v = ((x / 8 * 37 + y / 8 * 91) % 200) + 20;
                        bitmap.SetPixel(x, y, Color.FromArgb(Math.Min(255, (int)(v * factor)), Math.Min(255, (int)(v * factor * ((x / 16) % 2 == 0 ? 0.6f : 1))), Math.Min(255, (int)((255 - v) * factor * 0.8f))));
                    }
                bitmap.Save(file, ImageFormat.Jpeg);
            }
            CoreTests.Run("exiftool", "-q -overwrite_original -Make=TestCam -Model=M1 -ExposureTime=1/125 -FNumber=8 \"" + file + "\"");
            return file;
        }

        string[] Exposures()
        {
            return new[] { Exposure("a.jpg", 0.5f), Exposure("b.jpg", 1f), Exposure("c.jpg", 2f) };
        }

        static Tiff ReadTiff(string file, out int bits)
        {
            Tiff tiff = Tiff.Open(file, "r");
            bits = tiff.GetField(TiffTag.BITSPERSAMPLE)[0].ToInt();
            return tiff;
        }

        [Fact]
        public void OpenImagesMergesThreeExposures()
        {
            Window.Show(null, (form, dialogs) =>
            {
                Window.Open(form, Exposures());

                Assert.NotNull(Static.HDR);
                Assert.Equal(new Size(160, 120), Static.HDR.Size);
                Assert.Equal(ImageType.Jpeg, MasterOf(form).ImageType);
                Assert.Empty(dialogs.Boxes);
            });
        }

        [Fact]
        public void SaveWritesSixteenBitTiffWithProfileAndExif()
        {
            Window.Show(null, (form, dialogs) =>
            {
                Window.Open(form, Exposures());
                SaveTiffImage.Tiff16 = true;
                string file = Path.Combine(_Dir, "out.tif");

                Assert.True(Save(form, file));

                int bits;
                using (Tiff tiff = ReadTiff(file, out bits))
                {
                    Assert.Equal(16, bits);
                    Assert.Equal(160, tiff.GetField(TiffTag.IMAGEWIDTH)[0].ToInt());
                    byte[] icc = tiff.GetField(TiffTag.ICCPROFILE)[1].GetBytes();
                    Assert.Equal("acsp", System.Text.Encoding.ASCII.GetString(icc, 36, 4));
                    byte[] line = new byte[tiff.ScanlineSize()];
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
                Window.Open(form, Exposures());
                SaveJpegImage.Quality = 70;
                SaveJpegImage.ConvertProfile = true;
                string file = Path.Combine(_Dir, "out.jpg");

                Assert.True(Save(form, file));

                // libjpeg scales the luminance table's first entry (16) by 200 - 2 * quality percent.
                byte[] jpeg = File.ReadAllBytes(file);
                int dqt = 2;
                while (!(jpeg[dqt] == 0xFF && jpeg[dqt + 1] == 0xDB))
                    dqt += 2 + (jpeg[dqt + 2] << 8 | jpeg[dqt + 3]);
                Assert.Equal((16 * (200 - 2 * 70) + 50) / 100, jpeg[dqt + 5]);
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
                Parameters.Current.Brightness = 33;
                Parameters mask = new Parameters(1, 1) { Brightness = 80 };
                Parameters.Masks.Add(mask);
                Static.HDR.FillMask(0, 0, 0, 1, false, true);
                Static.CurrentParameters = Parameters.Current.Clone();
                string native = Path.Combine(_Dir, "out.brivavik"), before = Path.Combine(_Dir, "before.tif"), after = Path.Combine(_Dir, "after.tif");
                Assert.True(Save(form, native));
                Assert.True(MasterOf(form).Save(before, ImageType.Tiff16Bits, 0, false, Static.CurrentParameters));

                Parameters.Masks.Clear();
                Window.Open(form, native);

                Master master = MasterOf(form);
                Assert.Equal(ImageType.Brivavik, master.ImageType);
                Assert.Equal(33, master.Parameters.Brightness);
                Assert.Equal(80, master.Parameters.LocalMasks[0].Brightness);
                Assert.Equal(33, Parameters.Current.Brightness);
                Assert.Contains(Parameters.Masks, m => m.Brightness == 80);
                Assert.True(master.Save(after, ImageType.Tiff16Bits, 0, false, master.Parameters));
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

        [Fact]
        public void RotateRightSwapsTheSize()
        {
            Window.Show(null, (form, dialogs) =>
            {
                Window.Open(form, Exposures());

                Call(form, "_RotateRightItem_ItemClick", null, null);

                Assert.Equal(new Size(120, 160), Static.HDR.Size);
            });
        }

        [Fact]
        public void CancelledBuildLeavesNoImage()
        {
            Window.Show(null, (form, dialogs) =>
            {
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
                string editor = Path.Combine(_Dir, "editor.sh"), record = Path.Combine(_Dir, "editor.txt"), output = Path.Combine(_Dir, "cmd.tif");
                File.WriteAllText(editor, "#!/bin/sh\necho \"$1\" > '" + record + "'\n");
                CoreTests.Run("chmod", "+x \"" + editor + "\"");
                string[] files = Exposures();
                Program.Args = new List<string> { "-tiff16", "-x2", "-dramatic", "-o", output, "-ee", editor, files[0], files[1], files[2] };

                Call(form, "timer3_Tick", null, EventArgs.Empty);
                Call(form, "timer1_Tick", null, EventArgs.Empty);
                Call(form, "_SaveImageItem_ItemClick", null, null);

                Assert.Equal(new Size(80, 60), Static.HDR.Size);
                Assert.Equal("Dramatic", Parameters.Current.Name);
                int bits;
                using (Tiff tiff = ReadTiff(output, out bits))
                    Assert.Equal(16, bits);
                for (int i = 0; i < 100 && !File.Exists(record); i++)
                    System.Threading.Thread.Sleep(50);
                Assert.Equal(output, File.ReadAllText(record).Trim());
            });
        }

        [Fact]
        public void CommandLineErrorIsShownAndOpensNothing()
        {
            Window.Show(null, (form, dialogs) =>
            {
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
                File.WriteAllText(bad, "not an image");

                Window.Open(form, bad);

                Assert.Null(Static.HDR);
                Assert.Equal(new[] { Language.Current.CreateImageLabel }, dialogs.Boxes);
            });
        }

        [Fact]
        public void OrientationTagTurnsTheImageUprightAndIsReset()
        {
            Window.Show(null, (form, dialogs) =>
            {
                string file = Exposure("turned.jpg", 1f);
                CoreTests.Run("exiftool", "-q -overwrite_original -Orientation#=6 \"" + file + "\"");
                Window.Open(form, file);
                Assert.Equal(new Size(120, 160), Static.HDR.Size);

                string output = Path.Combine(_Dir, "upright.jpg");
                Assert.True(Save(form, output));

                Assert.Equal("1", CoreTests.Run("exiftool", "-s -s -s -Orientation# \"" + output + "\"").Trim());
            });
        }

        /// <summary>
        /// A linear DNG (three 16-bit samples per pixel), developed by dcraw into the chosen colour space.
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
                    tiff.SetField(TiffTag.COLORMATRIX1, 9, new float[] { 1, 0, 0, 0, 1, 0, 0, 0, 1 });
                    byte[] line = new byte[64 * 6];
                    for (int y = 0; y < 48; y++)
                    {
                        for (int x = 0; x < line.Length; x += 2)
                            BitConverter.GetBytes((ushort)(x * 150 + y * 300)).CopyTo(line, x);
                        tiff.WriteScanline(line, y);
                    }
                }
                Settings.Default.RAWColorSpace = ColorSpace.ProPhoto;

                Window.Open(form, file);

                Assert.Equal(new Size(64, 48), Static.HDR.Size);
                Master master = MasterOf(form);
                Assert.Equal(ImageType.Tiff16Raw, master.ImageType);
                Assert.Equal(ICC.ProPhoto.Data, master.ColorProfileData);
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
