using System;
using System.Collections.Generic;
using System.IO;

namespace WELLEVIK
{
    /// <summary>
    /// The built-in, user and monitor ICC profiles, and the engine's display transform from the
    /// image's profile to the monitor's.
    /// </summary>
    public static class ICC
    {
        public static readonly ICCProfile sRGB_IEC61966_2_1 = new ICCProfile(Path.Combine(Program.Path, "sRGB.icc"), "sRGB IEC61966-2.1");
        public static readonly ICCProfile AdobeRGB = new ICCProfile(Path.Combine(Program.Path, "AdobeRGB1998.icc"), "Adobe RGB (1998)");
        public static readonly ICCProfile ProPhoto = new ICCProfile(Path.Combine(Program.Path, "ProPhotoRGB.icc"), "ProPhoto RGB");

        /// <summary>
        /// The profiles the user added, in the order of Settings.ColorProfiles.
        /// </summary>
        public static readonly List<ICCProfile> Profiles = new List<ICCProfile>();

        /// <summary>
        /// The monitor profile in use, or null when the display transform is off.
        /// </summary>
        public static Byte[] MonitorProfile;

        /// <summary>
        /// The profile of the image shown, or null for sRGB.
        /// </summary>
        private static Byte[] _ColorProfile;

        static ICC()
        {
            foreach (String file in Settings.Default.ColorProfiles)
            {
                Profiles.Add(new ICCProfile(file, Path.GetFileNameWithoutExtension(file)));
            }
        }

        /// <summary>
        /// The system monitor profile. Linux has no standard one, so this is the sRGB profile
        /// shipped beside the program, the usual assumption for an uncalibrated monitor.
        /// </summary>
        public static String MonitorProfileName
        {
            get { return Path.Combine(Program.Path, "sRGB.icc"); }
        }

        /// <summary>
        /// Turns the display transform on with the profile in file, or off for null or "". Throws
        /// when the file cannot be read or is not an ICC profile.
        /// </summary>
        public static void SetMonitorProfile(String file)
        {
            Byte[] data = null;
            if (!String.IsNullOrEmpty(file))
            {
                data = File.ReadAllBytes(file);
                // Every ICC profile carries the signature "acsp" at byte 36 of its header.
                if (data.Length < 132 || data[36] != 'a' || data[37] != 'c' || data[38] != 's' || data[39] != 'p')
                {
                    throw new InvalidDataException("Not an ICC profile: " + file);
                }
            }
            MonitorProfile = data;
            Update();
        }

        /// <summary>
        /// Sets the profile of the image shown (null = sRGB) as the source of the display transform.
        /// </summary>
        public static void SetColorProfile(Byte[] data)
        {
            _ColorProfile = data;
            Update();
        }

        private static unsafe void Update()
        {
            Byte[] src = _ColorProfile ?? sRGB_IEC61966_2_1.Data;
            Byte[] dst = MonitorProfile;
            fixed (Byte* s = src, d = dst)
            {
                if (dst == null)
                {
                    HDREngine.SetMonitorProfile(null, 0, null, 0);
                }
                else
                {
                    HDREngine.SetMonitorProfile(s, src != null ? src.Length : 0, d, dst.Length);
                }
            }
        }
    }
}
