using System;
using System.IO;

namespace WELLEVIK
{
    /// <summary>
    /// A named ICC profile kept in a file; the combobox of the load dialog shows its name.
    /// </summary>
    public class ICCProfile
    {
        private String _Name;
        private Byte[] _Data;

        public ICCProfile(String fileName, String name)
        {
            this.FileName = fileName;
            this._Name = name;
        }

        /// <summary>
        /// The profile's file, kept in Settings.ColorProfiles.
        /// </summary>
        public String FileName { get; private set; }

        /// <summary>
        /// The profile's bytes, read from the file on first use; null when the file cannot be read.
        /// </summary>
        public Byte[] Data
        {
            get
            {
                if (this._Data == null)
                {
                    try
                    {
                        this._Data = File.ReadAllBytes(this.FileName);
                    }
                    catch
                    { }
                }
                return this._Data;
            }
        }

        public override String ToString()
        {
            return this._Name;
        }
    }
}
