using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;

namespace WELLEVIK
{
    /// <summary>
    /// Application-wide paths, start-up state and registration data, read by the core library and the GUI.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Folder of the program: holds ExifTool.exe, the Language folder and the native engine.
        /// </summary>
        public static readonly String Path = System.IO.Path.GetDirectoryName(typeof(Program).Assembly.Location);

        /// <summary>
        /// Per-user data folder (no trailing separator), the same folder Parameters uses for Presets2.xml.
        /// </summary>
        public static readonly String AppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\BRIVAVIK-HDR";

        public static readonly String Name = "BRIVAVIK-HDR";

        /// <summary>
        /// Command-line arguments waiting to be opened, or null when there are none. Guarded by Event.
        /// </summary>
        public static List<String> Args;

        /// <summary>
        /// Lock object for Args.
        /// </summary>
        public static readonly Object Event = new Object();

        /// <summary>
        /// The pipe on which the running program takes the arguments of a later start by the same user.
        /// </summary>
        private static readonly String PipeName = Name + "-" + Environment.UserName;

        /// <summary>
        /// Set once the engine's static buffers are initialised.
        /// </summary>
        public static volatile bool Init;

        /// <summary>
        /// Registered user name, drawn on the image panel.
        /// </summary>
        public static String User;

        static Program()
        {
            Directory.CreateDirectory(AppDataPath);
        }

        /// <summary>
        /// Starts the program: the splash, the engine's registration data, then the main window. When the
        /// program already runs, the arguments go to it instead and this process ends.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            if (HandOff(args))
                return;

            Args = args.Length > 0 ? new List<String>(args) : null;
            Listen();

            System.Windows.Forms.Application.EnableVisualStyles();
            GUI.Static.SplashForm = new GUI.SplashForm();
            GUI.Static.SplashForm.Show();
            System.Windows.Forms.Application.DoEvents();

            InitStaticBuffer();
            Init = true;

            System.Windows.Forms.Application.Run(new GUI.MainForm());
        }

        /// <summary>
        /// Sends the arguments to the running program, one a line, existing files with their full paths.
        /// Returns false when no program answers.
        /// </summary>
        private static bool HandOff(string[] args)
        {
            using (NamedPipeClientStream client = new NamedPipeClientStream(".", PipeName, PipeDirection.Out))
            {
                try
                {
                    client.Connect(200);
                }
                catch (TimeoutException)
                {
                    return false;
                }
                using (StreamWriter writer = new StreamWriter(client))
                    foreach (String arg in args)
                        writer.WriteLine(File.Exists(arg) ? System.IO.Path.GetFullPath(arg) : arg);
            }
            return true;
        }

        /// <summary>
        /// Takes the arguments of each later start into Args on a background thread; the main window's timer3
        /// opens them and brings the window forward.
        /// </summary>
        private static void Listen()
        {
            Thread thread = new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        using (NamedPipeServerStream server = new NamedPipeServerStream(PipeName, PipeDirection.In))
                        {
                            server.WaitForConnection();
                            List<String> args = new List<String>();
                            using (StreamReader reader = new StreamReader(server))
                                for (String line = reader.ReadLine(); line != null; line = reader.ReadLine())
                                    args.Add(line);
                            lock (Event)
                                Args = args;
                        }
                    }
                }
                catch (IOException)
                {
                    // The pipe is another program's: later starts go to that one.
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Hands the user name and key stored in code.txt, when present, to the engine, which decides on the
        /// registration state.
        /// </summary>
        public static void InitStaticBuffer()
        {
            String file = AppDataPath + "\\code.txt";
            String[] lines = File.Exists(file) ? File.ReadAllLines(file) : new String[0];
            String name = lines.Length > 0 ? lines[0] : "";
            String key = lines.Length > 1 ? lines[1] : "";

            HDREngine.InitStaticBuffer(name, Encoding.ASCII.GetBytes(key));
        }
    }
}
