using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using WELLEVIK.GUI;
using Xunit;
using static WELLEVIK.Tests.Window;

namespace WELLEVIK.Tests
{
    /// <summary>
    /// The main window's jobs that go through its dialogs (jobs 2, 6, 10, 12, 13, 38, 39): each dialog is answered
    /// through its own controls while the window's own handler waits for it.
    /// </summary>
    public class DialogTests : IDisposable
    {
        private readonly string _Dir = CoreTests.TempDir();

        public void Dispose()
        {
            Window.Reset();
        }

        /// <summary>
        /// Presses the dialog's button that gives result.
        /// </summary>
        private static void Press(Form dialog, DialogResult result)
        {
            AllControls(dialog).OfType<Button>().First(b => b.DialogResult == result).PerformClick();
        }

        /// <summary>
        /// The licence check of the first tick with the engine unregistered: the answer is written to code.txt
        /// without dashes, the key is refused and the dialog comes back; Cancel then closes the window.
        /// </summary>
        [Fact]
        public void LicenceKeyIsStoredRefusedAndCancelClosesTheWindow()
        {
            string code = Program.AppDataPath + "\\code.txt";
            Window.Show(null, (form, dialogs) =>
            {
                dialogs.Answers.Enqueue(d =>
                {
                    Assert.IsType<RegistrationDialog>(d);
                    List<TextBox> boxes = AllControls(d).OfType<TextBox>().ToList();
                    boxes[0].Text = "Ann Smith";
                    boxes[1].Text = "AB12-CD34-EF56";
                    Press(d, DialogResult.OK);
                });
                dialogs.Answers.Enqueue(d => Press(d, DialogResult.Cancel));

                Call(form, "timer2_Tick", null, EventArgs.Empty);

                Assert.Equal(new[] { "Ann Smith", "AB12CD34EF56" }, File.ReadAllLines(code));
                Assert.Equal(new[] { Language.Current.RegistrationLabel }, dialogs.Boxes);
                Assert.Equal(new[] { Language.Current.InvalidLicenseKeyMessage }, dialogs.Texts);
                Assert.Empty(dialogs.Answers);
                Assert.True(form.IsDisposed);
                Assert.Null(Program.User);
            });
        }

        /// <summary>
        /// Flat saturated red, green, blue and yellow patches on grey, exposed by a linear factor, as a JPEG.
        /// </summary>
        static string Patches(string dir, string name, float factor)
        {
            string file = Path.Combine(dir, name);
            Func<float, float, float, Color> code = (r, g, b) => Color.FromArgb(MasterTests.Srgb(r * factor), MasterTests.Srgb(g * factor), MasterTests.Srgb(b * factor));
            Color[] patches = { code(1, 0, 0), code(0, 1, 0), code(0, 0, 1), code(1, 1, 0) };
            using (Bitmap bitmap = new Bitmap(160, 120, PixelFormat.Format24bppRgb))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.Clear(code(0.2f, 0.2f, 0.2f));
                    for (int i = 0; i < patches.Length; i++)
                        using (SolidBrush brush = new SolidBrush(patches[i]))
                            g.FillRectangle(brush, 8 + i * 38, 30, 30, 60);
                }
                bitmap.Save(file, ImageFormat.Jpeg);
            }
            return file;
        }

        /// <summary>
        /// A brightness gradient from right to left times a colour gradient from red to blue downwards, with saturated,
        /// white and black squares, seen from dx, dy of a larger scene and exposed by a linear factor, as a JPEG.
        /// </summary>
        static string Gradients(string dir, string name, float factor, int dx, int dy)
        {
            string file = Path.Combine(dir, name);
            Rectangle[] squares = { new Rectangle(18, 19, 26, 27), new Rectangle(62, 22, 26, 28), new Rectangle(106, 15, 26, 28), new Rectangle(26, 74, 27, 28), new Rectangle(85, 72, 24, 24), new Rectangle(123, 74, 27, 38) };
            Color[] colours = { Color.FromArgb(224, 48, 48), Color.FromArgb(48, 192, 48), Color.FromArgb(48, 64, 224), Color.FromArgb(240, 224, 32), Color.White, Color.Black };
            Func<double, int> expose = v => MasterTests.Srgb((float)Math.Pow((v + 0.055) / 1.055, 2.4) * factor);
            using (Bitmap bitmap = new Bitmap(160, 120, PixelFormat.Format24bppRgb))
            {
                for (int y = 0; y < 120; y++)
                    for (int x = 0; x < 160; x++)
                    {
                        double l = (240 - 208 * (x + dx) / 176.0) / 255, t = (y + dy) / 130.0;
                        int i = Array.FindIndex(squares, r => r.Contains(x + dx, y + dy));
                        Color c = i >= 0 ? colours[i] : Color.FromArgb((int)(l * (255 - 127 * t)), (int)(l * 128), (int)(l * (128 + 127 * t)));
                        bitmap.SetPixel(x, y, Color.FromArgb(expose(c.R / 255.0), expose(c.G / 255.0), expose(c.B / 255.0)));
                    }
                bitmap.Save(file, ImageFormat.Jpeg);
            }
            return file;
        }

        /// <summary>
        /// The Load images dialog: its size reduction reaches the merge, alignment and deghosting are on for several
        /// files (an unshifted bracket whose saturated patches clip keeps its whole size) and off for a single file,
        /// and for an HDR file a colour profile is added (listed and saved) and removed again.
        /// </summary>
        [Fact]
        public void LoadImagesOptionsReachTheMergeAndProfilesAreAddedAndRemoved()
        {
            string[] files = { MasterTests.Exposure(_Dir, "a.jpg", 0.5f), MasterTests.Exposure(_Dir, "b.jpg", 1f, 6, 4), MasterTests.Exposure(_Dir, "c.jpg", 2f, 12, 8) };
            string icc = Path.Combine(_Dir, "Mine.icc"), hdr = Path.Combine(_Dir, "x.hdr");
            File.WriteAllBytes(icc, ICC.AdobeRGB.Data);
            File.WriteAllText(hdr, "");
            Window.Show(null, (form, dialogs) =>
            {
                List<object> several = null;
                dialogs.Answers.Enqueue(d =>
                {
                    CheckEdit align = Get<CheckEdit>(d, "Alignment"), deghost = Get<CheckEdit>(d, "Deghosting");
                    several = new List<object> { align.Enabled, align.Checked, deghost.Enabled, deghost.Checked };
                    Press(d, DialogResult.OK);
                });
                Window.Open(form, Patches(_Dir, "p1.jpg", 0.25f), Patches(_Dir, "p2.jpg", 1f), Patches(_Dir, "p3.jpg", 4f));
                Assert.Equal(new List<object> { true, true, true, true }, several);
                Assert.Equal(new Size(160, 120), Static.HDR.Size);

                // A bracket shifted by 8/5 and 16/10 pixels whose brightest frame clips in about half its pixels.
                dialogs.Answers.Enqueue(d => Press(d, DialogResult.OK));
                Window.Open(form, Gradients(_Dir, "g1.jpg", 0.25f, 0, 0), Gradients(_Dir, "g2.jpg", 1f, 8, 5), Gradients(_Dir, "g3.jpg", 4f, 16, 10));
                Assert.Equal(new Size(144, 110), Static.HDR.Size);

                dialogs.Answers.Enqueue(d =>
                {
                    Get<SpinEdit>(d, "Resize").Value = 2;
                    Press(d, DialogResult.OK);
                });
                Window.Open(form, files);
                // Brought into register (3 and 2 pixels apart at half size) and cropped to the common part.
                Assert.Equal(new Size(74, 56), Static.HDR.Size);

                List<object> single = null;
                dialogs.Answers.Enqueue(d =>
                {
                    CheckEdit align = Get<CheckEdit>(d, "Alignment"), deghost = Get<CheckEdit>(d, "Deghosting");
                    single = new List<object> { align.Enabled, align.Checked, deghost.Enabled, deghost.Checked, Get<SpinEdit>(d, "Resize").Value };
                    Press(d, DialogResult.Cancel);
                });
                Window.Open(form, files[1]);
                Assert.Equal(new List<object> { false, false, false, false, 2m }, single);

                List<string> listed = null, after = null, saved = null;
                dialogs.Answers.Enqueue(d =>
                {
                    ComboBoxEdit profiles = Get<ComboBoxEdit>(d, "_ColorProfile");
                    ComboBox list = AllControls(profiles).OfType<ComboBox>().Single();
                    Func<string, Button> side = arrow => AllControls(profiles).OfType<Button>().Single(b => b.Text == arrow);
                    dialogs.Files.Enqueue(icc);
                    side("\u25B2").PerformClick();
                    listed = list.Items.Cast<object>().Select(p => p.ToString()).ToList();
                    saved = Settings.Load().ColorProfiles.ToList();
                    profiles.SelectedIndex = 3;
                    side("\u25BC").PerformClick();
                    after = list.Items.Cast<object>().Select(p => p.ToString()).ToList();
                    Press(d, DialogResult.Cancel);
                });
                Window.Open(form, hdr);

                Assert.Equal(new[] { ICC.sRGB_IEC61966_2_1.ToString(), ICC.AdobeRGB.ToString(), ICC.ProPhoto.ToString(), "Mine" }, listed);
                Assert.Equal(new[] { icc }, saved);
                Assert.Equal(listed.Take(3), after);
                Assert.Empty(Settings.Load().ColorProfiles);
                Assert.Empty(ICC.Profiles);
            });
        }

        /// <summary>
        /// Save As proposes "-HDR" for a new result from one file, writes the format and options chosen in its
        /// dialogs, names the file in the title and opens the next time in the folder saved to.
        /// </summary>
        [Fact]
        public void SaveAsWritesTheChosenFormatAndRemembersNameAndFolder()
        {
            Window.Show(null, (form, dialogs) =>
            {
                Window.Open(form, MasterTests.Exposure(_Dir, "b.jpg", 1f));
                string tif = Path.Combine(_Dir, "out.tif"), jpg = Path.Combine(_Dir, "out.jpg");

                // Closing with the image unsaved, Yes to saving it, then Cancel in the TIFF options: the window stays.
                dialogs.Box = DialogResult.Yes;
                dialogs.Files.Enqueue(tif);
                dialogs.Answers.Enqueue(d => Press(d, DialogResult.Cancel));
                form.Close();
                dialogs.Box = DialogResult.No;
                Assert.False(form.IsDisposed);
                Assert.False(File.Exists(tif));

                dialogs.Files.Enqueue(tif);
                dialogs.Answers.Enqueue(d =>
                {
                    AllControls(d).OfType<RadioButton>().Single(r => r.Text == "TIFF 8 bit").Checked = true;
                    Press(d, DialogResult.OK);
                });

                Call(form, "_SaveAsItem_ItemClick", null, null);

                int bits;
                using (BitMiracle.LibTiff.Classic.Tiff tiff = MasterTests.ReadTiff(tif, out bits))
                    Assert.Equal(8, bits);
                Assert.Equal(Program.Name + " - " + tif, form.Text);

                // JPEG at "Low" quality (50).
                dialogs.Files.Enqueue(jpg);
                dialogs.Answers.Enqueue(d =>
                {
                    AllControls(d).OfType<ComboBox>().Single().SelectedIndex = 3;
                    Press(d, DialogResult.OK);
                });
                Call(form, "_SaveAsItem_ItemClick", null, null);

                Assert.Equal(new[] { "b-HDR", "b-HDR", "out" }, dialogs.Offered);
                Assert.Equal(_Dir, Get<SaveFileDialog>(form, "_SaveFileDialog").InitialDirectory);
                Assert.Equal(16, MasterTests.FirstQuantizer(jpg));
                Assert.Equal(Program.Name + " - " + jpg, form.Text);
            });
        }

        /// <summary>
        /// Export with no editor set asks for the editor first (the setting and the tooltip take it), then writes
        /// a 16-bit TIFF and starts the editor with its path.
        /// </summary>
        [Fact]
        public void ExportAsksForTheEditorAndOpensTheTiffInIt()
        {
            Window.Show(null, (form, dialogs) =>
            {
                Window.Open(form, MasterTests.Exposure(_Dir, "b.jpg", 1f));
                string record = Path.Combine(_Dir, "editor.txt"), editor = MasterTests.Editor(_Dir, record), export = Path.Combine(_Dir, "export.tif");
                Settings.Default.ExternalEditorPatch = null;
                dialogs.Files.Enqueue(editor);
                dialogs.Files.Enqueue(export);

                Call(form, "_ExportImageItem_ItemClick", null, null);

                Assert.Equal(editor, Settings.Load().ExternalEditorPatch);
                SuperToolTip tip = Get<BarButtonItem>(form, "_ExportImageItem").SuperTip;
                Assert.Equal("editor", tip.Items.OfType<ToolTipItem>().Single(i => i.GetType() == typeof(ToolTipItem)).Text);
                int bits;
                using (BitMiracle.LibTiff.Classic.Tiff tiff = MasterTests.ReadTiff(export, out bits))
                    Assert.Equal(16, bits);
                Assert.Equal(export, MasterTests.Recorded(record));
                Assert.Empty(dialogs.Boxes);
            });
        }

        /// <summary>
        /// The About box names the version and the registered user.
        /// </summary>
        [Fact]
        public void AboutShowsTheVersionAndTheRegisteredUser()
        {
            Window.Show(null, (form, dialogs) =>
            {
                Program.User = "Ann Smith";
                string text = null;
                dialogs.Answers.Enqueue(d =>
                {
                    text = string.Join("\n", AllControls(d).OfType<Label>().Select(l => l.Text));
                    Press(d, DialogResult.OK);
                });

                Call(form, "_AboutItem_ItemClick", null, null);

                Assert.Contains(typeof(MainForm).Assembly.GetName().Version.ToString(3), text);
                Assert.Contains(Language.Current.RegisteredToText + " Ann Smith", text);
            });
        }

        /// <summary>
        /// The mail icon starts the mailto: address; where nothing can open it, a box titled "MailTo" says so.
        /// Mono first tries an address as a program in the working directory, so a script of that name there
        /// stands in for the mail program.
        /// </summary>
        [Fact]
        public void MailIconStartsTheMailtoAddressOrReportsTheFailure()
        {
            string cwd = Environment.CurrentDirectory, record = Path.Combine(_Dir, "mail.txt");
            string mailer = Path.Combine(_Dir, "mailto:support@photo-tool.example?subject=BRIVAVIK-HDR Pro");
            File.WriteAllText(mailer, "#!/bin/sh\necho started > '" + record + "'\n");
            CoreTests.Run("chmod", "+x \"" + mailer + "\"");
            Window.Show(null, (form, dialogs) =>
            {
                try
                {
                    Environment.CurrentDirectory = _Dir;
                    Call(form, "_SendEmailItem_ItemClick", null, null);
                    Assert.Equal("started", MasterTests.Recorded(record));
                    Assert.Empty(dialogs.Boxes);

                    File.Delete(mailer);
                    Call(form, "_SendEmailItem_ItemClick", null, null);
                    Assert.Equal(new[] { "MailTo" }, dialogs.Boxes);
                }
                finally
                {
                    Environment.CurrentDirectory = cwd;
                }
            });
        }
    }
}
