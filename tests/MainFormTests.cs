/*
 * Each test opens a real MainForm through Window.Show, whose callback gets the form and a recorder
 * of the dialogs it would have shown, such as message boxes and update offers. Controls are found
 * by name with Get, and private handlers are run by name with Call, as a click or timer tick would
 * run them. Pump lets queued window messages run before a check. Files in Program.AppDataPath and
 * Settings.Default carry state from one Show to the next inside a test. Dispose resets the shared
 * window state after every test.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking;
using WELLEVIK.GUI;
using Xunit;
using static WELLEVIK.Tests.Window;

namespace WELLEVIK.Tests
{
    /// <summary>
    /// The main window's jobs behind the licence check: start and close, dock layout, drag and drop, a second start,
    /// RAW colour space, monitor profile, language menu and update check, each in a real MainForm shown by Window.
    /// </summary>
    public class MainFormTests : IDisposable
    {
        /// <summary>
        /// xUnit calls Dispose after every test, passed or failed, so Window.Reset runs once per
        /// test and the next test starts from the state it expects.
        /// </summary>
        public void Dispose()
        {
            Window.Reset();
        }

        /// <summary>
        /// Builds the path of a file in the program's data folder, where these tests find the
        /// settings, layout, registration and version files that the window reads and writes.
        /// </summary>
        private static string AppData(string file)
        {
            return Program.AppDataPath + "\\" + file;
        }

        [Fact]
        public void StartShowsThePanelsAndCloseSavesSettingsAndLayoutForTheNextStart()
        {
            // Both files are deleted, so the first window starts from defaults and the second
            // window can only get its size, place and panel layout from what the first one's close
            // wrote.
            File.Delete(AppData("Layout3.xml"));
            File.Delete(AppData("Settings.xml"));
            Point curves = new Point(321, 234);
            Rectangle bounds = new Rectangle(100, 60, 1200, 800);

            Window.Show(null, (form, dialogs) =>
            {
                Assert.Equal(Program.Name, form.Text);
                // The two arrays are paired by position: the nth dock panel must show the nth
                // caption of the current language.
                string[] panels = { "PresetsPanel", "HistoryPanel", "NavigatorPanel", "HistogramPanel", "LightPanel", "ColorPanel", "MasksPanel", "CurvesPanel", "VignettePanel" };
                string[] captions = { Language.Current.PresetsLabel, Language.Current.HistoryLabel, Language.Current.NavigatorLabel, Language.Current.HistogramLabel, Language.Current.LightLabel, Language.Current.ColorLabel, Language.Current.MasksLabel, Language.Current.CurvesLabel, Language.Current.VignetteLabel };
                Assert.Equal(captions, panels.Select(p => Get<DockPanel>(form, p).Text).ToArray());
                // No image is open yet, so the save item must be disabled.
                Assert.False(Get<BarButtonItem>(form, "_SaveImageItem").Enabled);

                // Both changes move away from the default layout, so finding them again in the
                // second window proves they were stored and not just rebuilt.
                Get<DockPanel>(form, "CurvesPanel").FloatLocation = curves;
                Get<DockPanel>(form, "panelContainer3").ActiveChild = Get<DockPanel>(form, "HistoryPanel");

                // The window is put in the normal state first, so the bounds set next are its own
                // size and place and not hidden behind a maximized state.
                form.WindowState = FormWindowState.Normal;
                form.Bounds = bounds;
                // Pump lets the messages for the move and resize run before Close, so the close
                // stores the new bounds.
                Pump(100);
                form.Close();
                // A shown form that closes is disposed, so IsDisposed proves the close went
                // through and was not refused.
                Assert.True(form.IsDisposed);
            });

            // The close is what writes both files, because the start deleted them.
            Assert.True(File.Exists(AppData("Layout3.xml")));
            Assert.True(File.Exists(AppData("Settings.xml")));

            Window.Show(null, (form, dialogs) =>
            {
                // Settings.Load reads the file again, so this checks the stored size rather than
                // the in-memory one.
                Assert.Equal(bounds.Size, Settings.Load().WindowSize);
                // The next start comes back where the window was, at its size.
                Assert.Equal(bounds, form.Bounds);
                Assert.Equal(curves, Get<DockPanel>(form, "CurvesPanel").FloatLocation);
                Assert.Same(Get<DockPanel>(form, "HistoryPanel"), Get<DockPanel>(form, "panelContainer3").ActiveChild);
            });
        }

        [Fact]
        public void CloseIsRefusedWhileControlsAreDisabled()
        {
            Window.Show(null, (form, dialogs) =>
            {
                // With the controls flag off, the close must be refused and the menu items must be
                // disabled. The finally sets the flag back, so the window can close when Show ends
                // and later tests start with working controls.
                Static.ControlsEnable = false;
                try
                {
                    form.Close();
                    Pump(100);
                    Assert.False(form.IsDisposed);
                    Assert.False(Get<BarButtonItem>(form, "_AboutItem").Enabled);
                }
                finally
                {
                    Static.ControlsEnable = true;
                }
                // Setting the flag back enables the About item again.
                Assert.True(Get<BarButtonItem>(form, "_AboutItem").Enabled);
            });
        }

        [Fact]
        public void ResetDockPanelsPutsThePanelsBackAndTurnsThumbnailsOff()
        {
            Window.Show(null, (form, dialogs) =>
            {
                DockPanel curves = Get<DockPanel>(form, "CurvesPanel");
                DockPanel tabs = Get<DockPanel>(form, "panelContainer3");
                // The float location before any change is the layout that the reset must bring
                // back.
                Point start = curves.FloatLocation;
                Settings.Default.Thumbnails = true;

                // The panel is moved 100 pixels left and up, the tab is switched and thumbnails
                // were turned on, so each of the three things the reset undoes starts out changed.
                curves.FloatLocation = new Point(start.X - 100, start.Y - 100);
                tabs.ActiveChild = Get<DockPanel>(form, "HistoryPanel");
                Call(form, "_ResetDocksItem_ItemClick", null, null);

                Assert.Equal(start, curves.FloatLocation);
                Assert.Same(Get<DockPanel>(form, "PresetsPanel"), tabs.ActiveChild);
                Assert.False(Settings.Default.Thumbnails);
                // Thumbnails must be off in the stored setting and also in the Presets panel
                // itself.
                Assert.False(Get<WELLEVIK.GUI.Panels.Presets>(form, "_PresetsPanel").Thumbnails);
            });
        }

        [Fact]
        public void DropOfImageFilesOfferedAsCopyOpensThemAndAnyOtherFileIsRefused()
        {
            string dir = CoreTests.TempDir();
            string[] files = { CoreTests.CameraJpeg(dir, "a.jpg"), CoreTests.CameraJpeg(dir, "b.jpg") };
            File.WriteAllText(Path.Combine(dir, "notes.txt"), "");

            Window.Show(null, (form, dialogs) =>
            {
                Control panel = Get<Control>(form, "_ImagePanel");
                // This drop mixes an image with a text file, and one file that is not an image
                // makes the whole drop refused with None.
                DragEventArgs drag = new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { files[0], Path.Combine(dir, "notes.txt") }), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.None);
                Call(panel, "OnDragEnter", drag);
                Assert.Equal(DragDropEffects.None, drag.Effect);

                // With only images, offered with Copy allowed, the panel accepts with Copy.
                drag = new DragEventArgs(new DataObject(DataFormats.FileDrop, files), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.None);
                Call(panel, "OnDragEnter", drag);
                Assert.Equal(DragDropEffects.Copy, drag.Effect);
                Call(panel, "OnDragDrop", drag);
                // The dropped images open in the background, so the test pumps messages up to 50
                // times for 100 ms each, five seconds in all, until Static.HDR is set.
                for (int i = 0; i < 50 && Static.HDR == null; i++)
                    Pump(100);

                Assert.NotNull(Static.HDR);
                // The title becomes the program name, " - " and then the folder of the opened
                // files.
                Assert.StartsWith(Program.Name + " - " + dir, form.Text);
            });
        }

        [Fact]
        public unsafe void SecondStartHandsItsArgumentsToTheRunningWindowAndEnds()
        {
            string dir = CoreTests.TempDir();
            CoreTests.CameraJpeg(dir, "a.jpg");
            // Listen is private and is run by reflection before the window opens, so this test
            // process is the running instance that the second start finds.
            typeof(Program).GetMethod("Listen", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);

            Window.Show(null, (form, dialogs) =>
            {
                // The licence check starts timer3 once the engine reports a registration, set in memory for this call.
                File.WriteAllLines(AppData("code.txt"), new[] { "Ann Smith", "AB12CD34EF56" });
                // The status record lives in engine memory. The finally resets Registered, so no
                // later test finds the program registered.
                StatusOperation* status;
                HDREngine.GetStatusPointer(&status);
                status->Registered = 1;
                try
                {
                    Call(form, "timer2_Tick", null, EventArgs.Empty);
                }
                finally
                {
                    status->Registered = 0;
                }
                // A registration accepted this way shows no message box and takes the user name
                // from the first line of code.txt.
                Assert.Empty(dialogs.Boxes);
                Assert.Equal("Ann Smith", Program.User);
                // The second start runs the built program under mono in the folder that holds
                // a.jpg, so its relative argument names that file.
                using (Process second = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(Program.Path, "WELLEVIK.exe") + "\" -x2 a.jpg") { WorkingDirectory = dir, UseShellExecute = false }))
                {
                    // It gets thirty seconds to hand over its arguments and end. If it is still
                    // running, it is killed, so it cannot outlive the failed test.
                    bool ended = second.WaitForExit(30000);
                    if (!ended)
                        second.Kill();
                    Assert.True(ended);
                }
                // The handed-over arguments are opened by this window in the background, so the
                // same five-second poll applies.
                for (int i = 0; i < 50 && Static.HDR == null; i++)
                    Pump(100);

                Assert.NotNull(Static.HDR);
                // 32x24, turned upright by its EXIF orientation and halved by -x2.
                Assert.Equal(new Size(12, 16), Static.HDR.Size);
                Assert.StartsWith(Program.Name + " - " + dir, form.Text);
            });
        }

        [Fact]
        public void RawColorSpaceItemsSetTheSettingAndTheNextStartTicksIt()
        {
            Window.Show(null, (form, dialogs) =>
            {
                Assert.True(Get<BarCheckItem>(form, "_AdobeRGBItem").Checked);

                // Ticking one colour-space item unticks the item ticked before and stores its
                // space in Settings.Default.
                Get<BarCheckItem>(form, "_sRGBItem").Checked = true;
                Assert.Equal(ColorSpace.sRGB, Settings.Default.RAWColorSpace);
                Assert.False(Get<BarCheckItem>(form, "_AdobeRGBItem").Checked);

                Get<BarCheckItem>(form, "_ProPhotoItem").Checked = true;
                Assert.Equal(ColorSpace.ProPhoto, Settings.Default.RAWColorSpace);
                Assert.False(Get<BarCheckItem>(form, "_sRGBItem").Checked);
            });

            Window.Show(null, (form, dialogs) =>
            {
                // The second window ticks ProPhoto from the setting the first window left. Ticking
                // Adobe RGB in it changes the setting again, which is checked after this window
                // has closed.
                Assert.True(Get<BarCheckItem>(form, "_ProPhotoItem").Checked);
                Get<BarCheckItem>(form, "_AdobeRGBItem").Checked = true;
            });
            Assert.Equal(ColorSpace.AdobeRGB, Settings.Default.RAWColorSpace);
        }

        [Fact]
        public void MonitorProfileButtonTogglesTheProfileAndRedraws()
        {
            Window.Show(null, (form, dialogs) =>
            {
                // Each redraw raises HDRChangedEvent, so counting its calls shows how many redraws
                // the clicks caused.
                int redraws = 0;
                EventHandler count = delegate { redraws++; };
                Static.HDRChangedEvent += count;
                try
                {
                    // The start applies the system profile, as the default setting "System" asks.
                    Assert.NotNull(ICC.MonitorProfile);

                    // The first click turns the profile off. This clears the profile, stores an
                    // empty name and puts the off label in the tooltip title.
                    Call(form, "_MonitorProfileItem_ItemClick", null, null);
                    Assert.Null(ICC.MonitorProfile);
                    Assert.Equal("", Settings.Default.MonitorProfile);
                    Assert.Equal(Language.Current.MonitorProfileOffLabel, Get<BarButtonItem>(form, "_MonitorProfileItem").SuperTip.Items.OfType<DevExpress.Utils.ToolTipTitleItem>().First().Text);

                    // The second click turns it back on and stores the profile's name. Each of the
                    // two clicks redraws once.
                    Call(form, "_MonitorProfileItem_ItemClick", null, null);
                    Assert.NotNull(ICC.MonitorProfile);
                    Assert.Equal(ICC.MonitorProfileName, Settings.Default.MonitorProfile);
                    Assert.Equal(2, redraws);
                }
                finally
                {
                    // The counter is unsubscribed, so it does not stay attached to the shared
                    // event after this test.
                    Static.HDRChangedEvent -= count;
                }
            });
        }

        [Fact]
        public void MonitorProfileThatIsNotAProfileIsReportedAndTurnedOff()
        {
            string file = Path.Combine(CoreTests.TempDir(), "monitor.icc");
            // A text file with an .icc name stands in for a broken monitor profile.
            File.WriteAllText(file, "not a profile");
            Window.Show(null, (form, dialogs) =>
            {
                // A file that cannot be read as a profile is reported in one message box and
                // leaves no profile in use, yet the setting keeps the path as given.
                form.SetMonitorProfile(file);

                Assert.Equal(new[] { Language.Current.MonitorProfileLabel }, dialogs.Boxes);
                Assert.Null(ICC.MonitorProfile);
                Assert.Equal(file, Settings.Default.MonitorProfile);
            });
        }

        [Fact]
        public void LanguageMenuSwitchesTheCaptionsAndIsRemembered()
        {
            Window.Show(null, (form, dialogs) =>
            {
                BarSubItem menu = Get<BarSubItem>(form, "_ItemJezyk");
                // Each menu link holds a check item tagged with its Language, one item per known
                // language. More than one is needed, or there is nothing to switch to.
                List<BarCheckItem> items = menu.ItemLinks.Cast<BarItemLink>().Select(l => (BarCheckItem)l.Item).ToList();
                Assert.Equal(Language.Languages.Count, items.Count);
                Assert.True(items.Count > 1);

                Language english = Language.Current;
                // The first language whose UI culture differs from the starting one is the one
                // switched to.
                BarCheckItem other = items.First(i => ((Language)i.Tag).UICulture != english.UICulture);
                Language language = (Language)other.Tag;
                try
                {
                    Call(form, "ItemJezykClick", null, new ItemClickEventArgs(other));

                    Assert.Same(language, Language.Current);
                    Assert.Equal(language.PresetsLabel, Get<DockPanel>(form, "PresetsPanel").Text);
                    Assert.Equal(language.VignetteLabel, Get<DockPanel>(form, "VignettePanel").Text);
                    // The two captions must really differ, or the caption checks above would prove
                    // nothing.
                    Assert.NotEqual(english.PresetsLabel, language.PresetsLabel);
                    // Settings.Load reads the stored file, so the choice is saved as soon as the
                    // item is clicked.
                    Assert.Equal(language.UICulture, Settings.Load().UICulture);

                    // Opening the menu ticks the current language and only that one.
                    Call(form, "_ItemJezyk_Popup", null, EventArgs.Empty);
                    Assert.Equal(new[] { other }, items.Where(i => i.Checked).ToArray());
                }
                finally
                {
                    // The finally switches back to the starting language, so the captions are as
                    // later tests expect.
                    Call(form, "ItemJezykClick", null, new ItemClickEventArgs(items.First(i => ((Language)i.Tag).UICulture == english.UICulture)));
                }
                Assert.Equal(english.PresetsLabel, Get<DockPanel>(form, "PresetsPanel").Text);
            });
        }

        [Fact]
        public void UpdateCheckOffersANewerVersionAndRemembersTheChoice()
        {
            string local = typeof(MainForm).Assembly.GetName().Version.ToString();
            const string text = "BRIVAVIK-HDR v9.9.9 is out";
            // Both version files are deleted, so no earlier answer can mute the first offer.
            File.Delete(AppData("hsversion.txt"));
            File.Delete(AppData("hversion.txt"));

            Window.Show(null, (form, dialogs) =>
            {
                // Skip: the offered version is recorded and not offered again; a newer one waits a day.
                dialogs.UpdateAnswer = DialogResult.Ignore;
                Call(form, "CheckForUpdates", text);
                Assert.Equal(new[] { text }, dialogs.Updates);
                Assert.Equal(local, File.ReadAllText(AppData("hversion.txt")));
                // After a skip, hversion.txt holds the running version and the first line of
                // hsversion.txt holds the recorded offered version.
                Assert.Equal("9.9.9.1", File.ReadAllLines(AppData("hsversion.txt"))[0]);

                // The same offer again and a newer one right after it must both stay silent. Pump
                // gives any offer that would arrive late the chance to show up before the count.
                Call(form, "CheckForUpdates", text);
                Call(form, "CheckForUpdates", "BRIVAVIK-HDR v9.9.10 is out");
                Pump(200);
                Assert.Single(dialogs.Updates);

                // Remind later: the running version is recorded, which mutes the offer for a day.
                File.Delete(AppData("hsversion.txt"));
                dialogs.Updates.Clear();
                // Retry is the remind-later answer. With hsversion.txt gone and the offer list
                // cleared, two checks in a row still produce only one offer.
                dialogs.UpdateAnswer = DialogResult.Retry;
                Call(form, "CheckForUpdates", text);
                Call(form, "CheckForUpdates", text);
                Pump(200);
                Assert.Single(dialogs.Updates);
                Assert.Equal(local, File.ReadAllLines(AppData("hsversion.txt"))[0]);
            });
        }

        [Fact]
        public void UpdateCheckRecordsAnUpToDateVersionAndIgnoresGarbage()
        {
            string local = typeof(MainForm).Assembly.GetName().Version.ToString();
            File.Delete(AppData("hsversion.txt"));

            Window.Show(null, (form, dialogs) =>
            {
                // Text without a version offers nothing. Text naming the running version offers
                // nothing and records that version in hsversion.txt.
                Call(form, "CheckForUpdates", "garbage");
                Call(form, "CheckForUpdates", "BRIVAVIK-HDR v" + local);
                Pump(200);

                Assert.Empty(dialogs.Updates);
                Assert.Equal(local, File.ReadAllLines(AppData("hsversion.txt"))[0]);
            });
        }
    }
}
