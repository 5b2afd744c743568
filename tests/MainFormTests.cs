using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking;
using WELLEVIK.GUI;
using Xunit;

namespace WELLEVIK.Tests
{
    /// <summary>
    /// The main window's jobs behind the licence check: start and close, dock layout, RAW colour space, monitor
    /// profile, language menu and update check. Each test runs a real MainForm, shown on its own STA thread, whose
    /// licence timer (timer2) is unhooked so that the registration dialog never opens.
    /// </summary>
    public class MainFormTests
    {
        private const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        private static T Get<T>(object o, string field)
        {
            return (T)o.GetType().GetField(field, Any).GetValue(o);
        }

        private static object Call(object o, string method, params object[] args)
        {
            try
            {
                return o.GetType().GetMethod(method, Any).Invoke(o, args);
            }
            catch (TargetInvocationException ex)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }

        private static void Pump(int milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            do
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            while (DateTime.Now < end);
        }

        private static string AppData(string file)
        {
            return Program.AppDataPath + "\\" + file;
        }

        /// <summary>
        /// The program has one main window per process, so its controls stay subscribed to static events: around each
        /// test's window, the handlers of disposed controls are dropped from every static event.
        /// </summary>
        private static void DropHandlersOfClosedWindows()
        {
            foreach (Type type in typeof(MainForm).Assembly.GetTypes())
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    Delegate handlers = typeof(Delegate).IsAssignableFrom(field.FieldType) && !type.ContainsGenericParameters ? field.GetValue(null) as Delegate : null;
                    if (handlers != null)
                    {
                        Delegate[] live = handlers.GetInvocationList().Where(d => !(d.Target is Control && ((Control)d.Target).IsDisposed)).ToArray();
                        field.SetValue(null, Delegate.Combine(live));
                    }
                }
            }
        }

        /// <summary>
        /// Shows a main window on an STA thread, runs body with it, then closes it the way the close box does.
        /// </summary>
        private static void WithMainForm(Action<MainForm> body)
        {
            Exception error = null;
            Thread thread = new Thread(() =>
            {
                try
                {
                    Program.Init = true;
                    DropHandlersOfClosedWindows();
                    Static.SplashForm = new SplashForm();
                    MainForm form = new MainForm();
                    EventHandler licence = (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), form, typeof(MainForm).GetMethod("timer2_Tick", Any));
                    Get<System.Windows.Forms.Timer>(form, "timer2").Tick -= licence;
                    // The base-image mask tile is one static control for the process's one main window: keep it
                    // out of the closing window's disposal so that the next window can show it again.
                    form.FormClosed += delegate { WELLEVIK.GUI.Panels.Mask.BaseImage.Parent.Controls.Remove(WELLEVIK.GUI.Panels.Mask.BaseImage); };
                    ((Form)form).Show();
                    Pump(300);
                    try
                    {
                        body(form);
                    }
                    finally
                    {
                        if (!form.IsDisposed)
                        {
                            form.Close();
                            form.Dispose();
                        }
                        Static.SplashForm.Dispose();
                        DropHandlersOfClosedWindows();
                    }
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            Assert.True(thread.Join(TimeSpan.FromSeconds(120)), "the main window did not finish (a dialog left open?)");
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        /// <summary>
        /// Answers the modal dialogs of type T with result (from a timer on the dialog's thread) and records the
        /// text of their text boxes, until disposed.
        /// </summary>
        private sealed class Answer<T> : IDisposable where T : Form
        {
            public readonly List<string> Seen = new List<string>();
            private readonly System.Windows.Forms.Timer _Timer = new System.Windows.Forms.Timer { Interval = 50 };

            public Answer(DialogResult result)
            {
                this._Timer.Tick += delegate
                {
                    T dialog = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && f.Modal && f.DialogResult == DialogResult.None);
                    if (dialog != null)
                    {
                        this.Seen.Add(string.Join("\n", AllControls(dialog).OfType<TextBoxBase>().Select(t => t.Text)));
                        dialog.DialogResult = result;
                    }
                };
                this._Timer.Start();
            }

            public void Dispose()
            {
                this._Timer.Dispose();
            }
        }

        private static IEnumerable<Control> AllControls(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control d in AllControls(c))
                    yield return d;
            }
        }

        [Fact]
        public void StartShowsThePanelsAndCloseSavesSettingsAndLayoutForTheNextStart()
        {
            File.Delete(AppData("Layout3.xml"));
            File.Delete(AppData("Settings.xml"));
            Point curves = new Point(321, 234);
            Size size = Size.Empty;

            WithMainForm(form =>
            {
                Assert.Equal(Program.Name, form.Text);
                string[] panels = { "PresetsPanel", "HistoryPanel", "NavigatorPanel", "HistogramPanel", "LightPanel", "ColorPanel", "MasksPanel", "CurvesPanel", "VignettePanel" };
                string[] captions = { Language.Current.PresetsLabel, Language.Current.HistoryLabel, Language.Current.NavigatorLabel, Language.Current.HistogramLabel, Language.Current.LightLabel, Language.Current.ColorLabel, Language.Current.MasksLabel, Language.Current.CurvesLabel, Language.Current.VignetteLabel };
                Assert.Equal(captions, panels.Select(p => Get<DockPanel>(form, p).Text).ToArray());
                Assert.False(Get<BarButtonItem>(form, "_SaveImageItem").Enabled);

                Get<DockPanel>(form, "CurvesPanel").FloatLocation = curves;
                Get<DockPanel>(form, "panelContainer3").ActiveChild = Get<DockPanel>(form, "HistoryPanel");

                size = Get<Size>(form, "_Size");
                form.Close();
                Assert.True(form.IsDisposed);
            });

            Assert.True(File.Exists(AppData("Layout3.xml")));
            Assert.True(File.Exists(AppData("Settings.xml")));
            Assert.Equal(size, Settings.Load().WindowSize);

            WithMainForm(form =>
            {
                Assert.Equal(curves, Get<DockPanel>(form, "CurvesPanel").FloatLocation);
                Assert.Same(Get<DockPanel>(form, "HistoryPanel"), Get<DockPanel>(form, "panelContainer3").ActiveChild);
            });
        }

        [Fact]
        public void CloseIsRefusedWhileControlsAreDisabled()
        {
            WithMainForm(form =>
            {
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
                Assert.True(Get<BarButtonItem>(form, "_AboutItem").Enabled);
            });
        }

        [Fact]
        public void ResetDockPanelsPutsThePanelsBackAndTurnsThumbnailsOff()
        {
            WithMainForm(form =>
            {
                DockPanel curves = Get<DockPanel>(form, "CurvesPanel");
                DockPanel tabs = Get<DockPanel>(form, "panelContainer3");
                Point start = curves.FloatLocation;
                Settings.Default.Thumbnails = true;

                curves.FloatLocation = new Point(start.X - 100, start.Y - 100);
                tabs.ActiveChild = Get<DockPanel>(form, "HistoryPanel");
                Call(form, "_ResetDocksItem_ItemClick", null, null);

                Assert.Equal(start, curves.FloatLocation);
                Assert.Same(Get<DockPanel>(form, "PresetsPanel"), tabs.ActiveChild);
                Assert.False(Settings.Default.Thumbnails);
                Assert.False(Get<WELLEVIK.GUI.Panels.Presets>(form, "_PresetsPanel").Thumbnails);
            });
        }

        [Fact]
        public void RawColorSpaceItemsSetTheSettingAndTheNextStartTicksIt()
        {
            WithMainForm(form =>
            {
                Assert.True(Get<BarCheckItem>(form, "_AdobeRGBItem").Checked);

                Get<BarCheckItem>(form, "_sRGBItem").Checked = true;
                Assert.Equal(ColorSpace.sRGB, Settings.Default.RAWColorSpace);
                Assert.False(Get<BarCheckItem>(form, "_AdobeRGBItem").Checked);

                Get<BarCheckItem>(form, "_ProPhotoItem").Checked = true;
                Assert.Equal(ColorSpace.ProPhoto, Settings.Default.RAWColorSpace);
                Assert.False(Get<BarCheckItem>(form, "_sRGBItem").Checked);
            });

            WithMainForm(form =>
            {
                Assert.True(Get<BarCheckItem>(form, "_ProPhotoItem").Checked);
                Get<BarCheckItem>(form, "_AdobeRGBItem").Checked = true;
            });
            Assert.Equal(ColorSpace.AdobeRGB, Settings.Default.RAWColorSpace);
        }

        [Fact]
        public void MonitorProfileButtonTogglesTheProfileAndRedraws()
        {
            WithMainForm(form =>
            {
                int redraws = 0;
                EventHandler count = delegate { redraws++; };
                Static.HDRChangedEvent += count;
                try
                {
                    // The start applies the system profile, as the default setting "System" asks.
                    Assert.NotNull(ICC.MonitorProfile);

                    Call(form, "_MoinitorProfileItem_ItemClick", null, null);
                    Assert.Null(ICC.MonitorProfile);
                    Assert.Equal("", Settings.Default.MonitorProfile);
                    Assert.Equal(Language.Current.MonitorProfileOffLabel, Get<BarButtonItem>(form, "_MonitorProfileItem").SuperTip.Items.OfType<DevExpress.Utils.ToolTipTitleItem>().First().Text);

                    Call(form, "_MoinitorProfileItem_ItemClick", null, null);
                    Assert.NotNull(ICC.MonitorProfile);
                    Assert.Equal(ICC.MonitorPrifileName, Settings.Default.MonitorProfile);
                    Assert.Equal(2, redraws);
                }
                finally
                {
                    Static.HDRChangedEvent -= count;
                }
            });
        }

        [Fact]
        public void MonitorProfileThatIsNotAProfileIsReportedAndTurnedOff()
        {
            string file = Path.Combine(CoreTests.TempDir(), "monitor.icc");
            File.WriteAllText(file, "not a profile");
            WithMainForm(form =>
            {
                using (Answer<Form> box = new Answer<Form>(DialogResult.OK))
                {
                    form.SetMonitorProfile(file);

                    Assert.Single(box.Seen);
                    Assert.Null(ICC.MonitorProfile);
                    Assert.Equal(file, Settings.Default.MonitorProfile);
                }
                form.SetMonitorProfile(ICC.MonitorPrifileName);
            });
        }

        [Fact]
        public void LanguageMenuSwitchesTheCaptionsAndIsRemembered()
        {
            WithMainForm(form =>
            {
                BarSubItem menu = Get<BarSubItem>(form, "_ItemJezyk");
                List<BarCheckItem> items = menu.ItemLinks.Cast<BarItemLink>().Select(l => (BarCheckItem)l.Item).ToList();
                Assert.Equal(Language.Languages.Count, items.Count);
                Assert.True(items.Count > 1);

                Language english = Language.Current;
                BarCheckItem other = items.First(i => ((Language)i.Tag).UICulture != english.UICulture);
                Language language = (Language)other.Tag;
                try
                {
                    Call(form, "ItemJezykClick", null, new ItemClickEventArgs(other));

                    Assert.Same(language, Language.Current);
                    Assert.Equal(language.PresetsLabel, Get<DockPanel>(form, "PresetsPanel").Text);
                    Assert.Equal(language.VignetteLabel, Get<DockPanel>(form, "VignettePanel").Text);
                    Assert.NotEqual(english.PresetsLabel, language.PresetsLabel);
                    Assert.Equal(language.UICulture, Settings.Load().UICulture);

                    Call(form, "_ItemJezyk_Popup", null, EventArgs.Empty);
                    Assert.Equal(new[] { other }, items.Where(i => i.Checked).ToArray());
                }
                finally
                {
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
            File.Delete(AppData("hsversion.txt"));
            File.Delete(AppData("hversion.txt"));

            WithMainForm(form =>
            {
                // Skip: the offered version is recorded and not offered again; a newer one waits a day.
                using (Answer<UpdateDialog> dialog = new Answer<UpdateDialog>(DialogResult.Ignore))
                {
                    Call(form, "CheckForUpdates", text);
                    Assert.Equal(new[] { text }, dialog.Seen);
                    Assert.Equal(local, File.ReadAllText(AppData("hversion.txt")));
                    Assert.Equal("9.9.9.1", File.ReadAllLines(AppData("hsversion.txt"))[0]);

                    Call(form, "CheckForUpdates", text);
                    Call(form, "CheckForUpdates", "BRIVAVIK-HDR v9.9.10 is out");
                    Pump(200);
                    Assert.Single(dialog.Seen);
                }

                // Remind later: the running version is recorded, which mutes the offer for a day.
                File.Delete(AppData("hsversion.txt"));
                using (Answer<UpdateDialog> dialog = new Answer<UpdateDialog>(DialogResult.Retry))
                {
                    Call(form, "CheckForUpdates", text);
                    Call(form, "CheckForUpdates", text);
                    Pump(200);
                    Assert.Single(dialog.Seen);
                    Assert.Equal(local, File.ReadAllLines(AppData("hsversion.txt"))[0]);
                }
            });
        }

        [Fact]
        public void UpdateCheckRecordsAnUpToDateVersionAndIgnoresGarbage()
        {
            string local = typeof(MainForm).Assembly.GetName().Version.ToString();
            File.Delete(AppData("hsversion.txt"));

            WithMainForm(form =>
            {
                using (Answer<UpdateDialog> dialog = new Answer<UpdateDialog>(DialogResult.Cancel))
                {
                    Call(form, "CheckForUpdates", "garbage");
                    Call(form, "CheckForUpdates", "BRIVAVIK-HDR v" + local);
                    Pump(200);

                    Assert.Empty(dialog.Seen);
                    Assert.Equal(local, File.ReadAllLines(AppData("hsversion.txt"))[0]);
                }
            });
        }
    }
}
