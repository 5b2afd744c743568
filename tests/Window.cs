using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using WELLEVIK.GUI;
using WELLEVIK.GUI.Panels;
using Xunit;

namespace WELLEVIK.Tests
{
    /// <summary>
    /// The main window for the GUI tests. The program has one main window per process and keeps its state in
    /// statics; the tests show many windows one after another, all on one STA thread that lives as long as the
    /// process (the controls shared by all windows, such as the base image's mask tile, belong to it). After each
    /// window the handlers it left on static events are dropped and the static state of the user interface goes
    /// back to what it was before the first window. Reset, called after each GUI test, also puts back what a test
    /// may change for good: the settings, the language, the monitor profile, the presets and the files in AppData.
    /// </summary>
    internal static class Window
    {
        private const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private const BindingFlags Statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly FieldInfo ParameterChanged = typeof(Parameters).GetField("ParameterChanged", Any);
        private static readonly BlockingCollection<Action> _Work = new BlockingCollection<Action>();
        private static readonly Thread _Thread = Start();

        // The state before the first window.
        private static readonly Dictionary<FieldInfo, object> _Statics = new Dictionary<FieldInfo, object>();
        private static readonly Dictionary<FieldInfo, Delegate[]> _Events = new Dictionary<FieldInfo, Delegate[]>();
        private static readonly Dictionary<Tuple<Component, object>, Delegate[]> _ComponentEvents = new Dictionary<Tuple<Component, object>, Delegate[]>();
        private static readonly Dictionary<string, byte[]> _Files = new Dictionary<string, byte[]>();
        private static readonly string _AppData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "/BRIVAVIK-HDR";
        private static Delegate[] _ParameterChanged;
        private static string _Settings;
        private static Language _Language;
        private static byte[] _MonitorProfile;
        private static List<Parameters> _Presets;

        private static Thread Start()
        {
            Thread thread = new Thread(() =>
            {
                foreach (Action work in _Work.GetConsumingEnumerable())
                    work();
            });
            thread.IsBackground = true;
            thread.Name = "Window";
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return thread;
        }

        /// <summary>
        /// Runs body on the window thread and waits for it; its exception is thrown here.
        /// </summary>
        public static void Run(Action body)
        {
            if (Thread.CurrentThread == _Thread)
            {
                body();
                return;
            }
            Exception error = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            _Work.Add(() =>
            {
                try
                {
                    if (_Settings == null)
                        Remember();
                    body();
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                finally
                {
                    // What the body left, such as a closed window's fonts, is finalized now, while this thread waits:
                    // Mono's finalizer deleting fonts in libgdiplus while this thread draws text has aborted the process.
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    done.Set();
                }
            });
            Assert.True(done.Wait(TimeSpan.FromMinutes(2)), "the window thread did not finish (a dialog left open?)");
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        /// <summary>
        /// Shows a main window as Program.Main does, without the licence check (timer2's Tick is unhooked, so the
        /// registration dialog never opens and the window keeps Opacity 0), opens image in it through OpenImages
        /// when image is not null, runs body, then closes the window as its close box does and forgets it.
        /// </summary>
        public static void Show(string image, Action<MainForm, Dialogs> body)
        {
            Run(() =>
            {
                Static.SplashForm = new SplashForm();
                MainForm form = new MainForm();
                EventHandler licence = (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), form, typeof(MainForm).GetMethod("timer2_Tick", Any));
                Get<System.Windows.Forms.Timer>(form, "timer2").Tick -= licence;
                // The base image's mask tile is one control for the process: it leaves the window before the window
                // disposes its controls.
                form.FormClosed += delegate { Leave(Mask.BaseImage); };
                try
                {
                    using (Dialogs dialogs = new Dialogs())
                    {
                        try
                        {
                            ((Form)form).Show();
                            Pump(300);
                            if (image != null)
                            {
                                Open(form, image);
                                Assert.NotNull(Static.HDR);
                            }
                            body(form, dialogs);
                            if (dialogs.Error != null)
                                ExceptionDispatchInfo.Capture(dialogs.Error).Throw();
                        }
                        finally
                        {
                            if (!form.IsDisposed)
                            {
                                form.Close();
                                form.Dispose();
                            }
                        }
                    }
                }
                finally
                {
                    Static.SplashForm.Dispose();
                    Forget();
                }
            });
        }

        /// <summary>
        /// Opens files through the window's own OpenImages, as the Open button and drag and drop do.
        /// </summary>
        public static void Open(MainForm form, params string[] files)
        {
            Call(form, "OpenImages", (object)files);
            Pump(200);
        }

        /// <summary>
        /// Puts back what tests and windows change: the user interface statics (see Show), Settings.Default, the
        /// files in AppData (Settings.xml, Layout3.xml, Presets2.xml, the update check's files), the language, the
        /// monitor profile and the preset list.
        /// </summary>
        public static void Reset()
        {
            Run(() =>
            {
                Forget();
                Settings saved;
                using (StringReader reader = new StringReader(_Settings))
                    saved = (Settings)new XmlSerializer(typeof(Settings)).Deserialize(reader);
                foreach (FieldInfo field in typeof(Settings).GetFields(BindingFlags.Instance | BindingFlags.Public))
                    field.SetValue(Settings.Default, field.GetValue(saved));
                foreach (string file in Directory.GetFiles(_AppData).Where(f => !_Files.ContainsKey(Path.GetFileName(f))))
                    File.Delete(file);
                foreach (KeyValuePair<string, byte[]> file in _Files)
                    File.WriteAllBytes(Path.Combine(_AppData, file.Key), file.Value);
                if (!ReferenceEquals(Language.Current, _Language))
                    Language.Current = _Language;
                ICC.MonitorProfile = _MonitorProfile;
                ICC.SetColorProfile(null);
                Parameters.PresetsList.Clear();
                Parameters.PresetsList.AddRange(_Presets);
            });
        }

        /// <summary>
        /// Remembers the state before the first window, after Program.Main's start-up steps (the engine's
        /// registration data, Program.Init) and the static constructors, some of which subscribe to static events.
        /// </summary>
        private static void Remember()
        {
            Program.InitStaticBuffer();
            Program.Init = true;
            Type[] types = typeof(MainForm).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters && !t.IsDefined(typeof(CompilerGeneratedAttribute))).ToArray();
            foreach (Type type in types)
                RuntimeHelpers.RunClassConstructor(type.TypeHandle);

            foreach (Type type in types)
            {
                foreach (FieldInfo field in type.GetFields(Statics))
                {
                    if (typeof(Delegate).IsAssignableFrom(field.FieldType))
                        _Events[field] = Handlers((Delegate)field.GetValue(null));
                    else if (type.Namespace != null && type.Namespace.StartsWith("WELLEVIK.GUI") && !field.IsInitOnly && !field.IsLiteral)
                        _Statics[field] = field.GetValue(null);
                }
            }
            _ParameterChanged = Handlers((Delegate)ParameterChanged.GetValue(Parameters.Current));
            foreach (Component component in new Component[] { Mask.BaseImage, Language.CurrentDataBind })
                foreach (object key in EventKeys(component))
                    _ComponentEvents[Tuple.Create(component, key)] = Handlers(EventList(component)[key]);

            using (StringWriter writer = new StringWriter())
            {
                new XmlSerializer(typeof(Settings)).Serialize(writer, Settings.Default);
                _Settings = writer.ToString();
            }
            foreach (string file in Directory.GetFiles(_AppData))
                _Files[Path.GetFileName(file)] = File.ReadAllBytes(file);
            _Language = Language.Current;
            _MonitorProfile = ICC.MonitorProfile;
            _Presets = Parameters.PresetsList.ToList();
        }

        /// <summary>
        /// After a window: its handlers leave the static events (and those of the shared base image tile and the
        /// language binding source), the user interface statics get their values from before the first window
        /// back, and the parameters are the default ones with no mask.
        /// </summary>
        private static void Forget()
        {
            Leave(Mask.BaseImage);
            foreach (KeyValuePair<FieldInfo, Delegate[]> field in _Events)
                field.Key.SetValue(null, Kept((Delegate)field.Key.GetValue(null), field.Value));
            ParameterChanged.SetValue(Parameters.Current, Kept((Delegate)ParameterChanged.GetValue(Parameters.Current), _ParameterChanged));
            foreach (Component component in new Component[] { Mask.BaseImage, Language.CurrentDataBind })
            {
                EventHandlerList list = EventList(component);
                foreach (object key in EventKeys(component))
                {
                    Delegate[] before;
                    list[key] = Kept(list[key], _ComponentEvents.TryGetValue(Tuple.Create(component, key), out before) ? before : new Delegate[0]);
                }
            }

            foreach (KeyValuePair<FieldInfo, object> field in _Statics)
            {
                System.Windows.Forms.Timer timer = field.Key.GetValue(null) as System.Windows.Forms.Timer;
                if (timer != null)
                    timer.Stop();
                field.Key.SetValue(null, field.Value);
            }
            Program.Args = null;
            Program.User = null;
            Parameters.Masks.Clear();
            Parameters.Original = false;
            Parameters.SetValues(Parameters.Default);
            Parameters.Source = Parameters.Current;
        }

        private static Delegate[] Handlers(Delegate handlers)
        {
            return handlers == null ? new Delegate[0] : handlers.GetInvocationList();
        }

        private static Delegate Kept(Delegate handlers, Delegate[] before)
        {
            return Delegate.Combine(Handlers(handlers).Where(before.Contains).ToArray());
        }

        /// <summary>
        /// A component's event handlers, which Component keeps in its protected Events list under static keys.
        /// </summary>
        private static EventHandlerList EventList(Component component)
        {
            return (EventHandlerList)typeof(Component).GetProperty("Events", Any).GetValue(component);
        }

        private static IEnumerable<object> EventKeys(Component component)
        {
            for (Type type = component.GetType(); type != typeof(Component); type = type.BaseType)
                foreach (FieldInfo field in type.GetFields(Statics).Where(f => f.FieldType == typeof(object)))
                    yield return field.GetValue(null);
        }

        private static void Leave(Control control)
        {
            if (control.Parent != null)
                control.Parent.Controls.Remove(control);
        }

        /// <summary>
        /// A field of o (or of a base class), private ones too.
        /// </summary>
        public static T Get<T>(object o, string field)
        {
            for (Type type = o.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo info = type.GetField(field, Any | BindingFlags.DeclaredOnly);
                if (info != null)
                    return (T)info.GetValue(o);
            }
            throw new MissingFieldException(o.GetType().Name, field);
        }

        /// <summary>
        /// Calls a method of o (or of a base class), private ones too; its exception is thrown as it is.
        /// </summary>
        public static object Call(object o, string method, params object[] args)
        {
            MethodInfo info = null;
            for (Type type = o.GetType(); type != null && info == null; type = type.BaseType)
                info = type.GetMethods(Any | BindingFlags.DeclaredOnly).FirstOrDefault(m => m.Name == method && m.GetParameters().Length == args.Length);
            if (info == null)
                throw new MissingMethodException(o.GetType().Name, method);
            try
            {
                return info.Invoke(o, args);
            }
            catch (TargetInvocationException ex)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }

        /// <summary>
        /// Handles the window thread's messages for a while.
        /// </summary>
        public static void Pump(int milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            do
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            while (DateTime.Now < end);
        }

        public static IEnumerable<Control> AllControls(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control d in AllControls(c))
                    yield return d;
            }
        }
    }

    /// <summary>
    /// Answers the modal windows from a timer on the window thread: the progress box with Cancel when asked, Mono's
    /// file dialogs with the queued paths (the name each offered is kept), message boxes with Box (No) when they ask,
    /// otherwise by closing them (their captions and texts are kept), any other dialog with the next queued answer
    /// when there is one, else the load dialog with OK, text dialogs with the queued names (Cancel when none is
    /// left) and the update dialog with UpdateAnswer (its text is kept).
    /// </summary>
    internal sealed class Dialogs : IDisposable
    {
        public readonly Queue<string> Names = new Queue<string>();
        public readonly Queue<string> Files = new Queue<string>();
        public readonly List<string> Boxes = new List<string>();
        public readonly List<string> Texts = new List<string>();
        public readonly List<string> Offered = new List<string>();
        public readonly Queue<Action<Form>> Answers = new Queue<Action<Form>>();
        public readonly List<string> Updates = new List<string>();
        public DialogResult UpdateAnswer = DialogResult.Cancel;
        public DialogResult Box = DialogResult.No;
        public bool Cancel;
        public Exception Error;
        public int Prompts;
        private readonly System.Windows.Forms.Timer _Timer = new System.Windows.Forms.Timer { Interval = 20 };
        private readonly List<Form> _Answering = new List<Form>();
        private readonly Dictionary<Form, DateTime> _Shown = new Dictionary<Form, DateTime>();

        public Dialogs()
        {
            this._Timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToList())
                    this.Answer(form);
            };
            this._Timer.Start();
        }

        private void Answer(Form dialog)
        {
            ProgressBox progress = dialog as ProgressBox;
            if (progress != null)
            {
                if (this.Cancel && progress.CancelButton.Enabled)
                    progress.CancelButton.PerformClick();
                return;
            }
            // Mono shows a file dialog's form again without clearing its DialogResult.
            bool file = dialog.GetType().FullName.Contains("CommonDialog");
            if (!dialog.Modal || dialog.DialogResult != DialogResult.None && !file || this._Answering.Contains(dialog))
                return;
            bool box = dialog.GetType().Name == "MessageBoxForm";
            if (this.Answers.Count > 0 && !file && !box)
            {
                // The answer runs after the tick, so that dialogs it opens are answered too (Mono's timer doesn't
                // tick again while its handler runs); its own dialog is left alone meanwhile. An answer that fails
                // cancels its dialog and keeps the error for Window.Show.
                Action<Form> answer = this.Answers.Dequeue();
                this._Answering.Add(dialog);
                dialog.BeginInvoke((Action)(() =>
                {
                    try
                    {
                        answer(dialog);
                    }
                    catch (Exception ex)
                    {
                        this.Error = this.Error ?? ex;
                        dialog.DialogResult = DialogResult.Cancel;
                    }
                    finally
                    {
                        this._Answering.Remove(dialog);
                    }
                }));
            }
            else if (dialog is LoadImage)
                dialog.DialogResult = DialogResult.OK;
            else if (dialog is TextEditDialog)
            {
                this.Prompts++;
                if (this.Names.Count > 0)
                {
                    Window.AllControls(dialog).OfType<TextBox>().First().Text = this.Names.Dequeue();
                    dialog.DialogResult = DialogResult.OK;
                }
                else
                    dialog.DialogResult = DialogResult.Cancel;
            }
            else if (dialog is UpdateDialog)
            {
                this.Updates.Add(string.Join("\n", Window.AllControls(dialog).OfType<TextBoxBase>().Select(t => t.Text)));
                dialog.DialogResult = this.UpdateAnswer;
            }
            else if (box)
            {
                this.Boxes.Add(dialog.Text);
                this.Texts.Add(Window.Get<string>(dialog, "msgbox_text"));
                Button answer = Window.AllControls(dialog).OfType<Button>().FirstOrDefault(b => b.DialogResult == this.Box || b.Text.Replace("&", "") == this.Box.ToString());
                if (answer != null)
                    answer.PerformClick();
                else
                    dialog.Close();
            }
            else if (file && this.Files.Count > 0)
            {
                // Mono's file dialog makes thumbnails of the images in its folder on a thread of its own, which
                // deadlocks with closing the dialog while it works: the dialog is answered after half a second.
                DateTime shown;
                if (!this._Shown.TryGetValue(dialog, out shown))
                    this._Shown[dialog] = shown = DateTime.Now;
                if (DateTime.Now < shown.AddMilliseconds(500))
                    return;
                this._Shown.Remove(dialog);
                // The file name box, then Save or Open.
                ComboBox name = Window.AllControls(dialog).OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown);
                this.Offered.Add(name.Text);
                name.Text = this.Files.Dequeue();
                Window.AllControls(dialog).OfType<Button>().First(b => b.Text == "Save" || b.Text == "Open").PerformClick();
            }
        }

        public void Dispose()
        {
            this._Timer.Dispose();
        }
    }
}
