/*
 * Stores a per-pixel record with 16-bit luma and chroma values plus signed and byte-sized extras,
 * and sorts file paths into input formats by their extension. PointHDR works out 16-bit RGB from
 * its Y, U and V fields on demand and clamps each channel. Types tests single paths with its Is
 * methods, and each Get method filters a sequence through the matching test. GetFiles picks the
 * filter from an InputFormat value. No file is opened; only the last extension of each path is
 * examined.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace WELLEVIK
{
    /// <summary>
    /// The Get methods compute colour from Y, U and V only, and never read or write the stored R, G
    /// and B fields.
    /// </summary>
    public struct PointHDR
    {
        public ushort Y;
        public ushort CY;
        public ushort OY;
        public ushort LY;

        public short MY;
        public short SY;

        public ushort U;
        public ushort V;
        public ushort R;
        public ushort G;
        public ushort B;

        public byte M0;
        public byte M1;
        public byte M2;
        public byte M3;
        public byte M4;
        public byte M5;
        public byte M6;
        public byte M7;
        public byte M8;
        public byte M9;

        public ushort GetR()
        {
            // This uses the JPEG YCbCr-to-RGB formula with U in the Cr role. U*256-32768 widens a
            // chroma byte to 16 bits centred on zero, so U=128 gives 0 and R equals Y, while U=255
            // gives 32512*1.402 ≈ 45582 added to Y. The sum is a float, so it is clamped to
            // 0..65535 before the truncating cast.
            float ret = Y + 1.402f * (U * 256 - 32768);
            if (ret < 0) ret = 0;
            if (ret > 65535) ret = 65535;
            return (ushort)ret;
        }
        public ushort GetG()
        {
            // Here V takes the Cb role and U the Cr role. With U=V=128 both terms vanish and G
            // equals Y; large chroma pushes the result below zero, which the clamp catches.
            float ret = Y - 0.34414f * (V * 256 - 32768) - 0.71414f * (U * 256 - 32768);
            if (ret < 0) ret = 0;
            if (ret > 65535) ret = 65535;
            return (ushort)ret;
        }
        public ushort GetB()
        {
            // This mirrors GetR, using V and the 1.772 factor. V=0 gives -32768*1.772 ≈ -58065, so
            // any Y below that clamps B to 0.
            float ret = Y + 1.772f * (V * 256 - 32768);
            if (ret < 0) ret = 0;
            if (ret > 65535) ret = 65535;
            return (ushort)ret;
        }
    }
    public static class Types
    {
        public static bool IsJpeg(String file)
        {
            // FileInfo only parses the path here, and the file need not exist. Extension is the
            // last dot segment including the dot, so photo.tar.JPG yields .jpg after ToLower, and
            // a name without a dot matches no case.
            FileInfo fi = new FileInfo(file);
            switch (fi.Extension.ToLower())
            {
                case ".jpg":
                case ".jpeg":
                case ".jpe":
                case ".jfif":
                    return true;
                default:
                    return false;
            }
        }
        public static String[] GetJpegFiles(IEnumerable<String> files)
        {
            // The filter keeps input order and any duplicates, reading the sequence once into a
            // new array.
            List<String> ret = new List<String>();
            foreach (String file in files)
                if (IsJpeg(file))
                    ret.Add(file);
            return ret.ToArray();
        }

        public static bool IsTiff(String file)
        {
            FileInfo fi = new FileInfo(file);
            switch (fi.Extension.ToLower())
            {
                case ".tif":
                case ".tiff":
                    return true;
                default:
                    return false;
            }
        }
        public static String[] GetTiffFiles(IEnumerable<String> files)
        {
            // This follows the same pattern as GetJpegFiles, so a path counts as TIFF only when
            // IsTiff accepts it.
            List<String> ret = new List<String>();
            foreach (String file in files)
                if (IsTiff(file))
                    ret.Add(file);
            return ret.ToArray();
        }

        public static bool IsHdr(String file)
        {
            FileInfo fi = new FileInfo(file);
            switch (fi.Extension.ToLower())
            {
                case ".exr":
                case ".hdr":
                    return true;
                default:
                    return false;
            }
        }
        public static string[] GetHdrFiles(IEnumerable<String> files)
        {
            List<String> ret = new List<String>();
            foreach (String file in files)
                if (IsHdr(file))
                    ret.Add(file);
            return ret.ToArray();
        }

        public static bool IsBrivavik(String file)
        {
            FileInfo fi = new FileInfo(file);
            switch (fi.Extension.ToLower())
            {
                case ".brivavik":
                    return true;
                default:
                    return false;
            }
        }
        public static String[] GetBrivavikFiles(IEnumerable<String> files)
        {
            List<String> ret = new List<String>();
            foreach (String file in files)
                if (IsBrivavik(file))
                    ret.Add(file);
            return ret.ToArray();
        }

        public static bool IsRaw(String file)
        {
            // Case is lowered first, so .NEF and .nef both count as raw, and each listed extension
            // must match exactly.
            FileInfo fi = new FileInfo(file);
            switch (fi.Extension.ToLower())
            {
                case ".3fr":
                case ".arw":
                case ".cf2":
                case ".cr2":
                case ".crw":
                case ".dng":
                case ".erf":
                case ".fff":
                case ".mef":
                case ".mos":
                case ".mrw":
                case ".nef":
                case ".nrw":
                case ".orf":
                case ".pef":
                case ".raf":
                case ".raw":
                case ".rw2":
                case ".sr2":
                case ".srw":
                case ".x3f":
                    return true;
                default:
                    return false;
            }
        }
        public static String[] GetRawFiles(IEnumerable<String> files)
        {
            List<String> ret = new List<String>();
            foreach (String file in files)
                if (IsRaw(file))
                    ret.Add(file);
            return ret.ToArray();
        }

        /// <summary>
        /// Values of InputFormat that have no case here return an empty array instead of throwing.
        /// </summary>
        public static String[] GetFiles(IEnumerable<String> files, InputFormat type)
        {
            // Each case delegates to one extension filter. The enum value only chooses which
            // extension set applies; file contents are never checked.
            switch (type)
            {
                case InputFormat.JPEG:
                    return GetJpegFiles(files);
                case InputFormat.TIFF:
                    return GetTiffFiles(files);
                case InputFormat.RAW:
                    return GetRawFiles(files);
                case InputFormat.BRIVAVIK:
                    return GetBrivavikFiles(files);
                case InputFormat.HDR:
                    return GetHdrFiles(files);
            }
            return new String[0];
        }
    }
}
