/*
 * User settings stored as XML in Settings.xml under Program.AppDataPath. Default is filled by Load
 * the first time the class is used, and Save writes that same instance back. Both methods swallow
 * errors, so a missing or unreadable file gives a default-constructed Settings, and a failed save
 * leaves no error.
 */
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Xml;
using System.Drawing;

namespace WELLEVIK
{
    public class Settings
    {
        public string BatchInputDirectory;
        public string BatchOutputDirectory;
        public string MonitorProfile = "System";
        public bool BatchAligning = true;
        public bool BatchDeghosting = true;
        public bool BatchPanoramaMode;
        public int BatchNoiseReduction;
        public int BatchResize = 1;
        public InputFormat BatchInputFormat = InputFormat.RAW;
        public ImageType BatchOutputFormat;
        public int BatchOutputQuality = 90;
        public int BatchExposures = 3;
        public bool BatchConvertProfile;
        public int BatchHDRProfile;
        public string SeriesInputDirectory;
        public string SeriesOutputDirectory;
        public bool SeriesAligning = true;
        public bool SeriesDeghosting = true;
        public bool SeriesPanoramaMode;
        public int SeriesNoiseReduction;
        public int SeriesResize = 1;
        public InputFormat SeriesInputFormat = InputFormat.RAW;
        public ImageType SeriesOutputFormat;
        public int SeriesOutputQuality = 90;
        public int SeriesExposures = 3;
        public bool SeriesConvertProfile;
        public int SeriesHDRProfile;
        public bool Thumbnails;
        /// <summary>
        /// Always reads false and ignores writes, so it is serialized as false and any stored value
        /// is dropped on load.
        /// </summary>
        public bool MThumbnails { get { return false; } set { } }
        public FormWindowState WindowState = FormWindowState.Maximized;
        public Point WindowLocation = new Point(0, 0);
        public Size WindowSize = new Size(1680, 1040);
        public string UICulture = "en";
        public string ExternalEditorPatch;
        public ColorSpace RAWColorSpace = ColorSpace.AdobeRGB;
        public List<string> ColorProfiles = new List<string>();
        public int LoadHDRProfile;
        public int NoiseReduction;

        /// <summary>
        /// Save always writes this instance, so changes that should persist must be made on
        /// Default.
        /// </summary>
        public static readonly Settings Default = Load();

        /// <summary>
        /// Built from Program.AppDataPath each time it is read.
        /// </summary>
        private static string _File { get { return Program.AppDataPath + @"\Settings.xml"; } }

        #region Public methods

        public static Settings Load()
        {
            Settings o = new Settings();
            if (File.Exists(_File))
            {
                XmlSerializer s = new XmlSerializer(typeof(Settings));
                XmlTextReader r = new XmlTextReader(_File);
                // Setting XmlResolver to null keeps the reader from resolving external resources
                // named in the file.
                r.XmlResolver = null;
                try
                {
                    // If deserialization throws, o remains the default instance and Language.Set
                    // is not called.
                    o = (Settings)s.Deserialize(r);
                    Language.Set(o.UICulture);
                }
                catch { }
                finally { r.Close(); }
            }
            return o;
        }

        public static void Save()
        {
            XmlSerializer s = new XmlSerializer(typeof(Settings));
            try
            {
                // A failure while creating the file, such as a missing directory, is caught by the
                // outer catch.
                XmlTextWriter w = new XmlTextWriter(_File, Encoding.UTF8);
                try
                {
                    w.Formatting = Formatting.Indented;
                    // Writes the static Default instance, not a copy passed in by the caller.
                    s.Serialize(w, Settings.Default);
                }
                catch { }
                finally
                {
                    w.Close();
                }
            }
            catch { }
        }

        #endregion
    }
}
