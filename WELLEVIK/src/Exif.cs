/*
 * Reads photo metadata for one image file into public fields and writes it back into WPF
 * BitmapMetadata, either into a JPEG-style tree under /app1/ifd or into a TIFF-style tree under
 * /ifd. The Exif(file, orientation) constructor runs ExifToolWrapper on the file and looks tags up
 * by name. It turns their text into strings, packed rationals or small code structs, and any
 * exception it does not catch inside ends the parse quietly. CopyTo and TifCopyTo then push the
 * fields out by numeric tag key and skip every null value. ToArray and FromArray carry the public
 * fields through XML, so an instance can be stored as bytes and rebuilt.
 */
using System;
using System.Windows.Media.Imaging;
using System.IO;
using System.Collections.Generic;

using System.Windows;
using WELLEVIK;

using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;


namespace WELLEVIK
{
    /// <summary>
    /// Holds one image's metadata as public fields. A null string, or a struct field whose Value is
    /// null, means the tag was missing or could not be parsed, and SetInfo and SetGPS skip both.
    /// </summary>
    [Serializable()]
    public class Exif
    {       
        /// <summary>
        /// Stores an unsigned fraction in one ulong, with the numerator in the low 32 bits and the
        /// denominator in the high 32 bits, so "1/250" is 250 × 2^32 + 1. Value holds a single
        /// fraction and Values holds one per part for multi-part text such as GPS coordinates. Each
        /// constructor fills at most one of the two. _Precision decides whether ToString prints a
        /// fraction (-1) or a decimal with that many places.
        /// </summary>
        [Serializable()]
        public struct Rational
        {
            /// <summary>
            /// Goes to the int overload with -1, so the text is read as "n/d" and printed as a
            /// fraction. The literal -1 cannot convert to char, which keeps the separator overload
            /// out of the choice.
            /// </summary>
            public Rational(string value)
                : this(value, -1)
            {
            }

            /// <summary>
            /// Splits the text at separator and packs each part into Values as a decimal fraction,
            /// leaving Value null and _Precision at -1. With ':' the text "12:34:56.78" becomes
            /// 12/1, 34/1 and 5678/100. A part that fails to parse stops the loop: earlier entries
            /// stay filled and later ones stay 0. A null value throws before Values is allocated,
            /// so Values stays null.
            /// </summary>
            public Rational(string value, char separator)
            {
                Value = null;
                Values = null;
                this._Precision = -1;

                try
                {
                    string[] values = value.Split(separator);
                    Values = new ulong[values.Length];
                    for (int i = 0; i < values.Length; i++)
                    {
                        // Looks for a dot first and a comma only if there is no dot, so either
                        // mark is taken as the decimal mark.
                        int idx = values[i].IndexOf('.');
                        if (idx < 0) idx = values[i].IndexOf(',');

                        if (idx >= 0)
                        {
                            // The number of digits after the mark becomes the power of ten in the
                            // denominator. For "56.78" the mark is at index 2, so 5 - 2 - 1 = 2
                            // and the denominator is 100.
                            idx = values[i].Length - idx - 1;
                        }
                        else
                        {
                            idx = 0;
                        }

                        // Every dot and comma is removed and the remaining digits are the
                        // numerator. The numerator must fit in 32 bits, because a larger one
                        // carries into the denominator half. Text that ulong.Parse rejects, such
                        // as letters or a minus sign, throws into the catch.
                        Values[i] = (ulong.Parse(values[i].Replace(".", "").Replace(",", "")) + ((ulong)Math.Pow(10, idx) << 32));
                    }

                }
                catch { }
            }
 
            /// <summary>
            /// With precision -1 the text is read as "n/d". Any other precision reads the first
            /// space-separated word as a decimal and keeps the precision for ToString. Null or
            /// empty text leaves Value null. FNumber "2.8" at precision 1 packs as 28 over 10 and
            /// prints "2.8".
            /// </summary>
            public Rational(string value, int precision)
            {
                Value = null;
                Values = null;
                this._Precision = precision;

                if (string.IsNullOrEmpty(value))
                    return;

                if (precision == -1)
                {
                    string[] values = value.Split('/');
                    // Only whole numbers are accepted here. Text with a decimal mark, such as
                    // "0.5", fails ulong.Parse and leaves Value null.
                    try
                    {
                        // Example: "1/250" is packed as (250 << 32) + 1. Text without a slash is
                        // a whole number over 1, so "2" (seconds) becomes 2/1.
                        if (values.Length == 2)
                            Value = (ulong.Parse(values[1]) << 32) + ulong.Parse(values[0]);
                        else
                            Value = (1UL << 32) + ulong.Parse(values[0]);
                    }
                    catch { }
                }
                else
                {
                    // Only the text before the first space is kept, so a unit is dropped: "50.0
                    // mm" reads as 500 over 10, which prints "50" at precision 0.
                    value = value.Split(' ')[0];
                    try
                    {
                        int idx = value.IndexOf('.');
                        if (idx < 0) idx = value.IndexOf(',');

                        if (idx >= 0)
                        {
                            idx = value.Length - idx - 1;
                        }
                        else
                        {
                            idx = 0;
                        }

                        // Uses the same digit counting as the separator constructor, applied to
                        // one value.
                        Value = ulong.Parse(value.Replace(".", "").Replace(",", "")) + ((ulong)Math.Pow(10, idx) << 32);
                    }
                    catch { }
                }
            }

            /// <summary>
            /// Defaults to fraction output from an already packed value.
            /// </summary>
            public Rational(object value)
                : this(value, -1)
            {
            }

            /// <summary>
            /// The cast unboxes, so value must be a boxed ulong. A boxed int or long throws
            /// InvalidCastException, and null gives a null Value.
            /// </summary>
            public Rational(object value, int precision)
            {
                Values = null;
                if (value != null)
                    Value = (ulong)value;
                else
                    Value = null;

                this._Precision = precision;
            }


            /// <summary>
            /// Packed fraction in the layout described on the struct. It is null when the text was
            /// missing or could not be parsed.
            /// </summary>
            public ulong? Value;
            /// <summary>
            /// One packed fraction per part. Only the separator constructor sets it, and CopyTo and
            /// TifCopyTo write it to GPS tags as a ulong array.
            /// </summary>
            public ulong[] Values;

            /// <summary>
            /// Equality compares Value alone and ignores Values and _Precision. The compare is on
            /// packed bits, so 28/10 and 14/5 are unequal even though they are the same number.
            /// </summary>
            public static bool operator ==(Rational v1, Rational v2)
            {
                return v1.Value == v2.Value;
            }

            public static bool operator !=(Rational v1, Rational v2)
            {
                return v1.Value != v2.Value;
            }

            public override bool Equals(object obj)
            {
                return (obj is Rational ? Value.Equals(((Rational)obj).Value) : false);
            }

            public override int GetHashCode()
            {
                // Uses the low 32 bits, the numerator, so equal Values always hash alike. A null
                // Value hashes to 0.
                return  (Value.HasValue ? (int)Value.Value : 0);
            }

            private int _Precision;
            /// <summary>
            /// At precision -1 it prints "numerator/denominator" from the two halves. Otherwise it
            /// divides them as float and formats with _Precision decimals in the current culture,
            /// so 28 over 10 at precision 1 gives "2.8", or "2,8" where the culture uses a comma. A
            /// zero denominator yields infinity or NaN text, not an exception.
            /// </summary>
            public override string ToString()
            {                
                if (Value == null) return string.Empty;

                if (_Precision == -1)
                {                    
                    return string.Format("{0}/{1}", (uint)Value.Value, (uint)(Value >> 32));
                }
                return string.Format("{0:F" + _Precision + "}", ((float)(int)(Value.Value)) / ((int)(Value >> 32)));
            }
        }

        /// <summary>
        /// Signed counterpart of Rational, packed in one long. The numerator's low 32 bits sit in
        /// the low half and the denominator sits in the high half, and ToString reads the low half
        /// back as int to restore the sign. "-1/3" packs as 3 × 2^32 + 0xFFFFFFFF and prints
        /// "-1/3". It has no list form.
        /// </summary>
        [Serializable()]
        public struct SRational
        {
            /// <summary>
            /// Defaults to the "n/d" parse and fraction output.
            /// </summary>
            public SRational(string value)
                : this(value, -1)
            {
            }

            /// <summary>
            /// Precision -1 requires "n/d" text. Any other precision accepts either "n/d" or a
            /// decimal, counting digits as Rational does. Null or empty text leaves Value null.
            /// ExposureBias is read at precision 1.
            /// </summary>
            public SRational(string value, int precision)
            {

                Value = null;

                this._Precision = precision;

                if (string.IsNullOrEmpty(value))
                    return;

                if (precision == -1)
                {
                    string[] values = value.Split('/');
                    try
                    {
                        // Requires "n/d" form. Text without a slash throws on values[1] and leaves
                        // Value null. The numerator is kept to the low 32 bits, so a negative one
                        // leaves the denominator alone.
                        Value = (long.Parse(values[1]) << 32) + (uint)long.Parse(values[0]);
                    }
                    catch { }
                }
                else
                {
                    string[] values = value.Split('/');
                    try
                    {
                        int idx = value.IndexOf('.');
                        if (idx < 0) idx = value.IndexOf(',');

                        // The digits after the mark set the denominator, so "-0.7" becomes -7 over
                        // 10. The minus sign survives because long.Parse reads it and the cast to
                        // uint keeps its low 32 bits, 0xFFFFFFF9.
                        if (idx >= 0)
                        {
                            idx = value.Length - idx - 1;
                        }
                        else
                        {
                            idx = 0;
                        }

                        // Example: "+0.3" gives long.Parse("+03") = 3 and denominator 10, which
                        // shows as 0.3 with precision 1. "-1/3" is read as a fraction.
                        if (values.Length == 2)
                            Value = (long.Parse(values[1]) << 32) + (uint)long.Parse(values[0]);
                        else
                            Value = (uint)long.Parse(value.Replace(".", "").Replace(",", "")) + ((long)Math.Pow(10, idx) << 32);
                    }
                    catch { }
                }
            }

            public SRational(object value)
                : this(value, -1)
            {
            }

            /// <summary>
            /// The cast unboxes, so value must be a boxed long. Any other boxed type throws
            /// InvalidCastException.
            /// </summary>
            public SRational(object value, int precision)
            {
                if (value != null)
                    Value = (long)value;
                else
                    Value = null;

                this._Precision = precision;
            }

            /// <summary>
            /// Packed signed fraction. It is null when the text was missing or could not be parsed.
            /// </summary>
            public long? Value;

            /// <summary>
            /// Like Rational, equality compares the packed bits only, not the numeric value or the
            /// precision.
            /// </summary>
            public static bool operator ==(SRational v1, SRational v2)
            {
                return v1.Value == v2.Value;
            }

            public static bool operator !=(SRational v1, SRational v2)
            {
                return v1.Value != v2.Value;
            }

            public override bool Equals(object obj)
            {
                return (obj is SRational ? Value.Equals(((SRational)obj).Value) : false);
            }

            public override int GetHashCode()
            {
                // Hashes the low half, so a negative numerator gives a negative hash.
                return (Value.HasValue ? (int)Value.Value : 0);
            }

            private int _Precision;
            /// <summary>
            /// The fraction form prints both halves as signed ints. The decimal form rounds the
            /// quotient with Math.Round and prints it with "{0}", so trailing zeros drop: 0 over 10
            /// at precision 1 prints "0", not "0.0". Math.Round rejects digit counts outside 0 to
            /// 15, so _Precision must be -1 or fall in that range.
            /// </summary>
            public override string ToString()
            {
                if (Value == null) return string.Empty; 

                if (_Precision == -1)
                {
                    return string.Format("{0}/{1}", (int)Value.Value, (int)(Value >> 32));
                }
                return string.Format("{0}", Math.Round(((float)(int)Value.Value) / ((int)(Value >> 32)), _Precision));
            }
        }


        /// <summary>
        /// Maps exposure program labels to codes 0 to 9. ToString maps the codes back to different
        /// labels, so its output does not in general feed back into the string constructor:
        /// "Program AE" gives 2, which prints as "Normal program". Matching is exact and
        /// case-sensitive, and unknown or null text leaves Value null.
        /// </summary>
        [Serializable()]
        public struct ExposureProgramType
        {
            public ExposureProgramType(string value)
            {
                switch (value)
                {
                    case "Not Defined":
                        Value = 0;
                        break;

                    case "Manual":
                        Value = 1;
                        break;

                    case "Program AE":
                        Value = 2;
                        break;

                    case "Aperture-priority AE":
                        Value = 3;
                        break;

                    case "Shutter speed priority AE":
                        Value = 4;
                        break;

                    case "Creative (Slow speed)":
                        Value = 5;
                        break;

                    case "Action (High speed)":
                        Value = 6;
                        break;

                    case "Portrait":
                        Value = 7;
                        break;

                    case "Landscape":
                        Value = 8;
                        break;

                    case "Bulb":
                        Value = 9;
                        break;                        

                    default:
                        Value = null;
                        break;
                }
            }

            /// <summary>
            /// The cast unboxes, so value must be a boxed ushort. Any other boxed type throws
            /// InvalidCastException.
            /// </summary>
            public ExposureProgramType(object value)
            {
                if (value != null)
                    Value = (ushort)value;
                else
                    Value = null;
            }

            public ushort? Value;

            public static bool operator ==(ExposureProgramType v1, ExposureProgramType v2)
            {
                return v1.Value == v2.Value;
            }

            public static bool operator !=(ExposureProgramType v1, ExposureProgramType v2)
            {
                return v1.Value != v2.Value;
            }

            public override bool Equals(object obj)
            {
                return (obj is ExposureProgramType ? Value.Equals(((ExposureProgramType)obj).Value) : false);
            }

            public override int GetHashCode()
            {
                return (Value.HasValue ? Value.Value : 0);
            }

            /// <summary>
            /// Code 9 ("Bulb"), null and any unlisted code print "Other", so this never returns
            /// null.
            /// </summary>
            public override string ToString()
            {
                switch (Value)
                {
                    case 0:
                        return "Not defined";
                    case 1:
                        return "Manual";
                    case 2:
                        return "Normal program";
                    case 3:
                        return "Aperture priority";
                    case 4:
                        return "Shutter priority";
                    case 5:
                        return "Creative program";
                    case 6:
                        return "Action program";
                    case 7:
                        return "Portrait mode";
                    case 8:
                        return "Landscape mode";
                    default:
                        return "Other";
                }
            }
        }

        /// <summary>
        /// Maps metering labels to codes, including "Other" for 255. Labels must match exactly, so
        /// lower-case "spot" gives a null Value.
        /// </summary>
        [Serializable()]
        public struct MeteringModeType
        {
            public MeteringModeType(string value)
            {
                switch (value)
                {                    
                    case "Unknown":
                        Value = 0;
                        break;

                    case "Average":
                        Value = 1;
                        break;

                    case "Center-weighted average":
                        Value = 2;
                        break;

                    case "Spot":
                        Value = 3;
                        break;

                    case "Multi-spot":
                        Value = 4;
                        break;

                    case "Multi-segment":
                        Value = 5;
                        break;

                    case "Partial":
                        Value = 6;
                        break;                    
                    case "Other":
                        Value = 255;
                        break;
                    
                    default:
                        Value = null;
                        break;
                }
            }

            /// <summary>
            /// Needs a boxed ushort, as the other code structs do.
            /// </summary>
            public MeteringModeType(object value)
            {
                if (value != null)
                    Value = (ushort)value;
                else
                    Value = null;
            }

            public ushort? Value;

            public static bool operator ==(MeteringModeType v1, MeteringModeType v2)
            {
                return v1.Value == v2.Value;
            }

            public static bool operator !=(MeteringModeType v1, MeteringModeType v2)
            {
                return v1.Value != v2.Value;
            }

            public override bool Equals(object obj)
            {
                return (obj is MeteringModeType ? Value.Equals(((MeteringModeType)obj).Value) : false);
            }

            public override int GetHashCode()
            {
                return (Value.HasValue ? Value.Value : 0);
            }

            /// <summary>
            /// Code 5 prints "Pattern" although the constructor takes it from "Multi-segment".
            /// Codes 255 and null, and any unlisted code, all print "Other".
            /// </summary>
            public override string ToString()
            {
                switch (Value)
                {
                    case 0:
                        return "Uknow";
                    case 1:
                        return "Average";
                    case 2:
                        return "Center weighted average";
                    case 3:
                        return "Spot";
                    case 4:
                        return "Multi spot";
                    case 5:
                        return "Pattern";
                    case 6:
                        return "Partial";
                    default:
                        return "Other";
                }
            }
        }

        /// <summary>
        /// Each label in the switch is paired with a numeric flash code. The text must match a
        /// label exactly, commas and spacing included, or Value is null.
        /// </summary>
        [Serializable()]
        public struct FlashType
        {
            public FlashType(string value)
            {
                switch (value)
                {              
                    case "No Flash":
                        Value = 0;
                        break;

                    case "Fired":
                        Value = 1;
                        break;

                    case "Fired, Return not detected":
                        Value = 5;
                        break;

                    case "Fired, Return detected":
                        Value = 7;
                        break;

                    case "On, Did not fire":
                        Value = 8;
                        break;

                    case "On, Fired":
                        Value = 9;
                        break;

                    case "On, Return not detected":
                        Value = 13;
                        break;

                    case "On, Return detected":
                        Value = 15;
                        break;

                    case "Off, Did not fire":
                        Value = 16;
                        break;

                    case "Off, Did not fire, Return not detected":
                        Value = 20;
                        break;

                    case "Auto, Did not fire":
                        Value = 24;
                        break;

                    case "Auto, Fired":
                        Value = 25;
                        break;

                    case "Auto, Fired, Return not detected":
                        Value = 29;
                        break;

                    case "Auto, Fired, Return detected":
                        Value = 31;
                        break;

                    case "No flash function":
                        Value = 32;
                        break;

                    case "Off, No flash function":
                        Value = 48;
                        break;

                    case "Fired, Red-eye reduction":
                        Value = 65;
                        break;

                    case "Fired, Red-eye reduction, Return not detected":
                        Value = 69;
                        break;

                    case "Fired, Red-eye reduction, Return detected":
                        Value = 71;
                        break;

                    case "On, Red-eye reduction":
                        Value = 73;
                        break;

                    case "On, Red-eye reduction, Return not detected":
                        Value = 77;
                        break;

                    case "On, Red-eye reduction, Return detected":
                        Value = 79;
                        break;

                    case "Off, Red-eye reduction":
                        Value = 80;
                        break;

                    case "Auto, Did not fire, Red-eye reduction":
                        Value = 88;
                        break;

                    case "Auto, Fired, Red-eye reduction":
                        Value = 89;
                        break;

                    case "Auto, Fired, Red-eye reduction, Return not detected":
                        Value = 93;
                        break;

                    case "Auto, Fired, Red-eye reduction, Return detected":
                        Value = 95;
                        break;

                    default:
                        Value = null;
                        break;
                }
            }

            /// <summary>
            /// Needs a boxed ushort. Null gives a null Value, which the writers skip.
            /// </summary>
            public FlashType(object value)
            {
                if (value != null)
                    Value = (ushort)value;
                else
                    Value = null;
            }

            public ushort? Value;

            public static bool operator ==(FlashType v1, FlashType v2)
            {
                return v1.Value == v2.Value;
            }

            public static bool operator !=(FlashType v1, FlashType v2)
            {
                return v1.Value != v2.Value;
            }

            public override bool Equals(object obj)
            {
                return (obj is FlashType ? Value.Equals(((FlashType)obj).Value) : false);
            }

            public override int GetHashCode()
            {
                return (Value.HasValue ? Value.Value : 0);
            }

            /// <summary>
            /// Only some codes have text here. Codes the constructor accepts but this switch lacks
            /// (8, 20, 48, 80, 88 and 95) print "Other", as do null and unknown codes.
            /// </summary>
            public override string ToString()
            {
                switch (Value)
                {
                    case 0:
                        return "Flash did not fire";
                    case 1:
                        return "Flash fired";
                    case 5:
                        return "Strobe return light not detected";
                    case 7:
                        return "Strobe return light detected";
                    case 9:
                        return "Flash fired, compulsory flash mode";
                    case 13:
                        return "Flash fired, compulsory flash mode, return light not detected";
                    case 15:
                        return "Flash fired, compulsory flash mode, return light detected";
                    case 16:
                        return "Flash did not fire, compulsory flash mode";
                    case 24:
                        return "Flash did not fire, auto mode";                    
                    case 25:
                        return "Flash fired, auto mode";
                    case 29:
                        return "Flash fired, auto mode, return light not detected";
                    case 31:
                        return "Flash fired, auto mode, return light detected";                    
                    case 32:
                        return "No flash function";
                    case 65:
                        return "Flash fired, red-eye reduction mode";
                    case 69:
                        return "Flash fired, red-eye reduction mode, return light not detected";
                    case 71:
                        return "Flash fired, red-eye reduction mode, return light detected";
                    case 73:
                        return "Flash fired, compulsory flash mode, red-eye reduction mode";
                    case 77:
                        return "Flash fired, compulsory flash mode, red-eye reduction mode, return light not detected";
                    case 79:
                        return "Flash fired, compulsory flash mode, red-eye reduction mode, return light detected";
                    case 89:
                        return "Flash fired, auto mode, red-eye reduction mode";
                    case 93:
                        return "Flash fired, auto mode, return light not detected, red-eye reduction mode";
                    default:
                        return "Other";
                }
            }
        }


        /// <summary>
        /// Knows only "Auto" as 0 and "Manual" as 1. Any other text gives a null Value.
        /// </summary>
        [Serializable()]
        public struct WhiteBalanceType
        {
            public WhiteBalanceType(string value)
            {
                switch (value)
                {
                    case "Auto":
                        Value = 0x0;
                        break;
                    case "Manual":
                        Value = 0x1;
                        break;
                    default:
                        Value = null;
                        break;
                }
            }

            public WhiteBalanceType(object value)
            {
                if (value != null)
                    Value = (ushort)value;
                else
                    Value = null;
            }

            public ushort? Value;

            public static bool operator ==(WhiteBalanceType v1, WhiteBalanceType v2)
            {
                return v1.Value == v2.Value;
            }

            public static bool operator !=(WhiteBalanceType v1, WhiteBalanceType v2)
            {
                return v1.Value != v2.Value;
            }

            public override bool Equals(object obj)
            {
                return (obj is WhiteBalanceType ? Value.Equals(((WhiteBalanceType)obj).Value) : false);
            }

            public override int GetHashCode()
            {
                return (Value.HasValue ? Value.Value : 0);
            }
            
            /// <summary>
            /// Returns null rather than "Other" for a null or unknown code, so code that prints it
            /// must allow for null.
            /// </summary>
            public override string ToString()
            {
                switch (Value)
                {
                    case 0x0:
                        return "Auto";
                    case 0x1:
                        return "Manual";                    
                }
                return null;
            }
        }

        /// <summary>
        /// Maps colour space labels to their codes, from 0x01 up to 0xFFFF.
        /// </summary>
        [Serializable()]
        public struct ColorSpaceType
        {
            public ColorSpaceType(string value)
            {
                switch (value)
                {
                    case "sRGB":
                        Value = 0x01;
                        break;
                    case "Adobe RGB":
                        Value = 0x02;
                        break;
                    case "Wide Gamut RGB":
                        Value = 0xFFFD;
                        break;
                    case "ICC Profile":
                        Value = 0xFFFE;
                        break;
                    case "Uncalibrated":
                        Value = 0xFFFF;
                        break;
                    default:
                        Value = null;
                        break;
                }
            }

            public ColorSpaceType(object value)
            {
                if (value != null)
                    Value = (ushort)value;
                else
                    Value = null;
            }

            public ushort? Value;

            public static bool operator ==(ColorSpaceType v1, ColorSpaceType v2)
            {
                return v1.Value == v2.Value;
            }

            public static bool operator !=(ColorSpaceType v1, ColorSpaceType v2)
            {
                return v1.Value != v2.Value;
            }

            public override bool Equals(object obj)
            {
                return (obj is ColorSpaceType ? Value.Equals(((ColorSpaceType)obj).Value) : false);
            }

            public override int GetHashCode()
            {
                return (Value.HasValue ? Value.Value : 0);
            }
            
            /// <summary>
            /// Returns the same labels the string constructor accepts, so known values survive a
            /// round trip through text. Null and unknown codes give null.
            /// </summary>
            public override string ToString()
            {
                switch (Value)
                {
                    case 0x01:
                        return "sRGB";
                    case 0x02:
                        return "Adobe RGB";
                    case 0xFFFD:
                        return "Wide Gamut RGB";
                    case 0xFFFE:
                        return "ICC Profile";
                    case 0xFFFF:
                        return "Uncalibrated";

                }
                return null;
            }
        }

        /// <summary>
        /// Labels and codes 1 to 8 match in both directions, so ToString output can be passed back
        /// to the string constructor.
        /// </summary>
        [Serializable()]
        public struct OrientationType
        {
            public OrientationType(string value)
            {
                switch (value)
                {
                    case "Horizontal (normal)":
                        Value = 0x1;
                        break;
                    case "Mirror horizontal":
                        Value = 0x2;
                        break;
                    case "Rotate 180":
                        Value = 0x3;
                        break;
                    case "Mirror vertical":
                        Value = 0x4;
                        break;
                    case "Mirror horizontal and rotate 270 CW":
                        Value = 0x5;
                        break;
                    case "Rotate 90 CW":
                        Value = 0x6;
                        break;
                    case "Mirror horizontal and rotate 90 CW":
                        Value = 0x7;
                        break;
                    case "Rotate 270 CW":
                        Value = 0x8;
                        break;
                    default:
                        Value = null;
                        break;
                }
            }

            public OrientationType(object value)
            {
                if (value != null)
                    Value = (ushort)value;
                else
                    Value = null;
            }

            public ushort? Value;

            public static bool operator ==(OrientationType v1, OrientationType v2)
            {
                return v1.Value == v2.Value;
            }

            public static bool operator !=(OrientationType v1, OrientationType v2)
            {
                return v1.Value != v2.Value;
            }

            public override bool Equals(object obj)
            {
                return (obj is OrientationType ? Value.Equals(((OrientationType)obj).Value) : false);
            }

            public override int GetHashCode()
            {
                return (Value.HasValue ? Value.Value : 0);
            }
            
            /// <summary>
            /// Null and any code outside 1 to 8 give null.
            /// </summary>
            public override string ToString()
            {
                switch (Value)
                {
                    case 0x1:
                        return "Horizontal (normal)";
                    case 0x2:
                        return "Mirror horizontal";
                    case 0x3:
                        return "Rotate 180";
                    case 0x4:
                        return "Mirror vertical";
                    case 0x5:
                        return "Mirror horizontal and rotate 270 CW";
                    case 0x6:
                        return "Rotate 90 CW";
                    case 0x7:
                        return "Mirror horizontal and rotate 90 CW";
                    case 0x8:
                        return "Rotate 270 CW";
                }
                return null;
            }
        }

        /// <summary>
        /// Stores a byte, unlike the other code structs, so its object constructor needs a boxed
        /// byte and CopyTo writes a byte.
        /// </summary>
        [Serializable()]
        public struct GPSAltitudeRefType
        {
            public GPSAltitudeRefType(string value)
            {
                switch (value)
                {
                    case "Above Sea Level":
                        Value = 0x0;
                        break;
                    case "Below Sea Level":
                        Value = 0x1;
                        break;

                    default:
                        Value = null;
                        break;
                }
            }

            public GPSAltitudeRefType(object value)
            {
                if (value != null)
                    Value = (byte)value;
                else
                    Value = null;
            }

            public byte? Value;

            public static bool operator ==(GPSAltitudeRefType v1, GPSAltitudeRefType v2)
            {
                return v1.Value == v2.Value;
            }

            public static bool operator !=(GPSAltitudeRefType v1, GPSAltitudeRefType v2)
            {
                return v1.Value != v2.Value;
            }

            public override bool Equals(object obj)
            {
                return (obj is GPSAltitudeRefType ? Value.Equals(((GPSAltitudeRefType)obj).Value) : false);
            }

            public override int GetHashCode()
            {
                return (Value.HasValue ? Value.Value : 0);
            }
            
            /// <summary>
            /// Null and codes other than 0 and 1 give null.
            /// </summary>
            public override string ToString()
            {
                switch (Value)
                {
                    case 0x0:
                        return "Above Sea Level";
                    case 0x1:
                        return "Below Sea Level";
                }
                return null;
            }
        }
        
        /// <summary>
        /// Text fields are kept exactly as the tool reports them and stay null when their tag is
        /// missing.
        /// </summary>
        public string Author;
        public string Copyright;
        public string Comment;
        public string Title;
        public string Keywords;
        /// <summary>
        /// Kept as the tool's text, not parsed into a date, and written to its tag unchanged.
        /// </summary>
        public string DateTimeGenerated;
        public string CameraMaker;
        public string CameraModel;
        public Rational FNumber;
        public Rational ExposureTime;
        /// <summary>
        /// Null when the tag is missing or its text is not a whole number from 0 to 65535.
        /// </summary>
        public ushort? ISO = null;
        /// <summary>
        /// Signed, so a negative compensation such as -0.7 survives.
        /// </summary>
        public SRational ExposureBias;
        public Rational FocalLength;
        /// <summary>
        /// Whole millimetres only; the constructor drops the unit after the first space.
        /// </summary>
        public ushort? FocalLengthIn35mmFormat = null;
        public Rational ApertureValue;
        public Rational MaxApertureValue;
        public MeteringModeType MeteringMode;
        public FlashType Flash;
        public ExposureProgramType ExposureProgram;
        public WhiteBalanceType WhiteBalance;
        public ColorSpaceType ColorSpace;
        #region NEW
        public string Artist;
        public string LensMake;
        public string LensModel;
        #endregion
        /// <summary>
        /// Has a null Value when the constructor's orientation flag is false, which keeps CopyTo
        /// and TifCopyTo from writing tag 274.
        /// </summary>
        public OrientationType Orientation;
        /// <summary>
        /// Uses Values, one fraction per time part, and not Value.
        /// </summary>
        public Rational GPSTimeStamp;
        public string GPSMapDatum;
        public string GPSDateStamp;
        /// <summary>
        /// Latitude and longitude keep degrees, minutes and seconds in Values, with the hemisphere
        /// text in their Ref strings. Altitude uses a single Value, with its reference stored as a
        /// code.
        /// </summary>
        public GPSAltitudeRefType GPSAltitudeRef;
        public Rational GPSAltitude;
        public string GPSLatitudeRef;
        public Rational GPSLatitude;
        public string GPSLongitudeRef;
        public Rational GPSLongitude;
       
        /// <summary>
        /// Reads the orientation tag as well.
        /// </summary>
        public Exif(string file)
            : this(file, true)
        { 
        }

        /// <summary>
        /// Passes the text through ASCII bytes and then UTF-16 bytes back to a string. ASCII text
        /// comes back unchanged, and each character outside ASCII comes back as '?'. The pointer
        /// only hands the UTF-16 bytes to the string constructor.
        /// </summary>
        private unsafe string ToUnicode(string s)
        {
            var asciiBytes = System.Text.Encoding.ASCII.GetBytes(s);
            var unicodeBytes = System.Text.Encoding.Convert(
                System.Text.Encoding.ASCII, System.Text.Encoding.Unicode, asciiBytes);
            fixed (byte* p = unicodeBytes)
            {
                return new string((sbyte*)p, 0, unicodeBytes.Length, System.Text.Encoding.Unicode);
            }
        }

        /// <summary>
        /// The whole body sits in one try, so the first exception that no inner catch handles ends
        /// the parse. Fields already set keep their values and the rest keep their defaults. A
        /// missing tag leaves a string field null and gives a code or rational field a null Value.
        /// With orientation false the orientation tag is not read.
        /// </summary>
        public Exif(string file, bool orientation)
        {
            try
            {                
                // Run is called once for the file before any lookup, and every Find below queries
                // this one wrapper.
                ExifToolWrapper exif = new ExifToolWrapper();
                exif.Run(file, true);
                
                ExifTagItem? tag = exif.Find("By-line");
                if (tag != null)
                    Author = tag.Value.value;                

                tag = exif.Find("By-lineTitle");
                if (tag != null)
                    Title = tag.Value.value;   

                tag = exif.Find("Comment");
                if (tag != null)
                    Comment = tag.Value.value;                

                tag = exif.Find("Keywords");
                if (tag != null)
                    Keywords = tag.Value.value;

                tag = exif.Find("Copyright");
                if (tag != null)
                    Copyright = tag.Value.value;

                tag = exif.Find("DateTimeOriginal");
                if (tag != null)
                    DateTimeGenerated = tag.Value.value;

                tag = exif.Find("Make");
                if (tag != null)
                    CameraMaker = tag.Value.value; 

                tag = exif.Find("Model");
                if (tag != null)
                    CameraModel = tag.Value.value;

                // Precision 1 prints one decimal, as in "2.8".
                tag = exif.Find("FNumber");
                FNumber = new Rational((tag != null) ? tag.Value.value : null, 1);

                tag = exif.Find("ExposureTime");
                // No precision is passed, so the text must be "n/d" such as "1/250" or a whole
                // number, and it prints as a fraction.
                ExposureTime = new Rational((tag != null) ? tag.Value.value : null);

                tag = exif.Find("ISO");
                if (tag != null)
                {
                    try
                    {
                        // If the text is not a plain number within ushort range, the parse throws
                        // and ISO stays null.
                        ISO = ushort.Parse(tag.Value.value);
                    }
                    catch { }
                }

                tag = exif.Find("ExposureCompensation");
                // Text such as "+0.7" or "-1/3" is read at precision 1.
                ExposureBias = new SRational((tag != null) ? tag.Value.value : null, 1);

                tag = exif.Find("FocalLength");
                // Precision 0 drops everything after the first space and prints whole millimetres.
                FocalLength = new Rational((tag != null) ? tag.Value.value : null, 0);

                tag = exif.Find("ApertureValue");
                ApertureValue = new Rational((tag != null) ? tag.Value.value : null, 1);

                tag = exif.Find("MaxApertureValue");
                MaxApertureValue = new Rational((tag != null) ? tag.Value.value : null, 1);

                tag = exif.Find("MeteringMode");
                MeteringMode = new MeteringModeType((tag != null) ? tag.Value.value : null);

                tag = exif.Find("Flash");
                Flash = new FlashType((tag != null) ? tag.Value.value : null);

                tag = exif.Find("ExposureProgram");
                ExposureProgram = new ExposureProgramType((tag != null) ? tag.Value.value : null);

                tag = exif.Find("WhiteBalance");
                WhiteBalance = new WhiteBalanceType((tag != null) ? tag.Value.value : null);

                tag = exif.Find("ColorSpace");
                ColorSpace = new ColorSpaceType((tag != null) ? tag.Value.value : null);

                tag = exif.Find("FocalLengthIn35mmFormat");
                if (tag != null)
                {
                    try
                    {
                        // Takes the number before the first space, so "75 mm" gives 75. Any
                        // fractional text makes ushort.Parse throw and leaves the field null.
                        FocalLengthIn35mmFormat = ushort.Parse(tag.Value.value.Split(' ')[0]);
                    }
                    catch { }
                }                

                #region NEW
                tag = exif.Find("Artist");
                if (tag != null)
                    Artist = tag.Value.value;

                tag = exif.Find("LensMake");
                if (tag != null)
                    LensMake = tag.Value.value;

                tag = exif.Find("LensModel");
                if (tag != null)
                    LensModel = tag.Value.value;
                #endregion

                if (orientation)
                {
                    tag = exif.Find("Orientation");
                    Orientation = new OrientationType((tag != null) ? tag.Value.value : null);
                }
                else
                {
                    // A null string reaches the default case, which sets Value to null.
                    Orientation = new OrientationType((string)null);
                }

                tag = exif.Find("GPSTimeStamp");
                // Splitting on ':' fills Values, so "12:34:56.78" gives 12/1, 34/1 and 5678/100,
                // and Value stays null.
                GPSTimeStamp = new Rational((tag != null) ? tag.Value.value : null, ':');

                tag = exif.Find("GPSMapDatum");
                if (tag != null)
                    GPSMapDatum = tag.Value.value;

                tag = exif.Find("GPSDateStamp");
                if (tag != null)
                    GPSDateStamp = tag.Value.value;

                tag = exif.Find("GPSAltitude");
                if (tag != null)
                {
                    // If Split throws on a null value, these two null slots remain, so values[0]
                    // and the length test below still work and give null Values.
                    string[] values = new string[2];
                    
                    try
                    {
                        // Example: "123.4 m Above Sea Level" splits into "123.4" and "Above Sea
                        // Level". Text without " m ", such as "123.4 m" when the file has no
                        // reference, yields one element and leaves the reference unset.
                        values = tag.Value.value.Split(new string[] { " m " }, StringSplitOptions.RemoveEmptyEntries);
                    }
                    catch { }
                    
                    // Precision 0 applies, so "123.4" packs as 1234 over 10.
                    GPSAltitude = new Rational(values[0], 0);
                    GPSAltitudeRef = new GPSAltitudeRefType(values.Length > 1 ? values[1] : null);
                }

                tag = exif.Find("GPSLatitude");
                if (tag != null)
                {
                    string[] values = new string[2];
                    
                    try
                    {
                        // Text such as 52 deg 22' 30.12" N becomes 52 22 30.12" N after the two
                        // replacements. The split at a quote followed by a space then gives "52 22
                        // 30.12" and "N".
                        values = tag.Value.value.Replace(" deg ", " ").Replace("'", "").Split(new string[] { "\" " }, StringSplitOptions.RemoveEmptyEntries);
                    }
                    catch { }
                    
                    // Space is the separator, so Values becomes 52/1, 22/1 and 3012/100.
                    GPSLatitude = new Rational(values[0], ' ');
                    // If the text has no quote followed by a space, values has one element and
                    // this index throws. The outer catch then ends the parse, so GPSLatitude is
                    // set but the reference and every field after it are not.
                    GPSLatitudeRef = values[1];
                }
                tag = exif.Find("GPSLongitude");
                if (tag != null)
                {
                    string[] values = new string[2];
                    
                    try
                    {
                        // Parsed the same way as latitude and depends in the same way on a
                        // trailing hemisphere part.
                        values = tag.Value.value.Replace(" deg ", " ").Replace("'", "").Split(new string[] { "\" " }, StringSplitOptions.RemoveEmptyEntries);
                    }
                    catch { }
                    
                    GPSLongitude = new Rational(values[0], ' ');
                    GPSLongitudeRef = values[1];
                }

                tag = null;               
            }
            catch { }
        }

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to rebuild an instance in
        /// FromArray. All fields start at their defaults.
        /// </summary>
        public Exif()
        {
        }
                

        private void CopyMetadata(BitmapMetadata metadata)
        {
            try
            {
                if (Copyright != null)
                    metadata.Copyright = Copyright;
                else
                    metadata.Copyright = "";

                if (Comment != null)
                    metadata.Comment = Comment;

                if (Author != null) 
                    metadata.Author = new System.Collections.ObjectModel.ReadOnlyCollection<string>(new List<string> { Author });

                if (Title != null)
                    metadata.Title = Title;

                if (Keywords != null)
                    metadata.Keywords = new System.Collections.ObjectModel.ReadOnlyCollection<string>(new List<string>(Keywords.Split(';')));
            }
            catch { }
        }

        /// <summary>
        /// Writes into metadata laid out like a JPEG, under /app1/ifd. The named properties go
        /// first, then each EXIF tag by key through SetInfo and each GPS tag through SetGPS. Null
        /// values are skipped, so missing fields leave the target's existing entries alone.
        /// Exceptions from SetQuery are not caught here.
        /// </summary>
        public void CopyTo(BitmapMetadata metadata)
        {
            CopyMetadata(metadata);            

            SetInfo(Copyright, metadata, 33432);                

            SetInfo(DateTimeGenerated, metadata, 36867);

            SetInfo(CameraMaker, metadata, 271);
            SetInfo(CameraModel, metadata, 272);
            // Each packed ulong or long is handed over as is, so the metadata receives the
            // numerator in the low half and the denominator in the high half.
            SetInfo(FNumber.Value, metadata, 33437);
            SetInfo(ExposureTime.Value, metadata, 33434);
            SetInfo(ISO, metadata, 34855);
            SetInfo(ExposureBias.Value, metadata, 37380);
            SetInfo(FocalLength.Value, metadata, 37386);
            SetInfo(ApertureValue.Value, metadata, 37378);
            SetInfo(MaxApertureValue.Value, metadata, 37381);
            SetInfo(MeteringMode.Value, metadata, 37383);
            SetInfo(Flash.Value, metadata, 37385);
            SetInfo(ExposureProgram.Value, metadata, 34850);
            SetInfo(WhiteBalance.Value, metadata, 41987);
            SetInfo(FocalLengthIn35mmFormat, metadata, 41989);
            SetInfo(Artist, metadata, 315);
            SetInfo(LensMake, metadata, 42035);
            SetInfo(LensModel, metadata, 42036);
            // A null Orientation.Value, as the constructor sets when orientation is false, leaves
            // the tag untouched.
            SetInfo(Orientation.Value, metadata, 274);

            // Time and coordinates go in as ulong arrays taken from Values, one packed fraction
            // per part, while altitude goes in as a single packed Value.
            SetGPS(GPSTimeStamp.Values, metadata, 7);
            SetGPS(GPSMapDatum, metadata, 18);
            SetGPS(GPSDateStamp, metadata, 29);
            SetGPS(GPSAltitudeRef.Value, metadata, 5);
            SetGPS(GPSAltitude.Value, metadata, 6);
            SetGPS(GPSLatitudeRef, metadata, 1);
            SetGPS(GPSLatitude.Values, metadata, 2);
            SetGPS(GPSLongitudeRef, metadata, 3);
            SetGPS(GPSLongitude.Values, metadata, 4);

            
        }

        /// <summary>
        /// Writes the same fields under the same keys as CopyTo, but the paths start at /ifd, the
        /// root of a TIFF metadata tree, instead of /app1/ifd.
        /// </summary>
        public void TifCopyTo(BitmapMetadata metadata)
        {
            CopyMetadata(metadata);

            TifSetInfo(Copyright, metadata, 33432);

            TifSetInfo(DateTimeGenerated, metadata, 36867);

            TifSetInfo(CameraMaker, metadata, 271);
            TifSetInfo(CameraModel, metadata, 272);
            TifSetInfo(FNumber.Value, metadata, 33437);
            TifSetInfo(ExposureTime.Value, metadata, 33434);
            TifSetInfo(ISO, metadata, 34855);
            TifSetInfo(ExposureBias.Value, metadata, 37380);
            TifSetInfo(FocalLength.Value, metadata, 37386);
            TifSetInfo(ApertureValue.Value, metadata, 37378);
            TifSetInfo(MaxApertureValue.Value, metadata, 37381);
            TifSetInfo(MeteringMode.Value, metadata, 37383);
            TifSetInfo(Flash.Value, metadata, 37385);
            TifSetInfo(ExposureProgram.Value, metadata, 34850);
            TifSetInfo(WhiteBalance.Value, metadata, 41987);
            TifSetInfo(FocalLengthIn35mmFormat, metadata, 41989);
            TifSetInfo(Artist, metadata, 315);
            TifSetInfo(LensMake, metadata, 42035);
            TifSetInfo(LensModel, metadata, 42036);
            TifSetInfo(Orientation.Value, metadata, 274);

            TifSetGPS(GPSTimeStamp.Values, metadata, 7);
            TifSetGPS(GPSMapDatum, metadata, 18);
            TifSetGPS(GPSDateStamp, metadata, 29);
            TifSetGPS(GPSAltitudeRef.Value, metadata, 5);
            TifSetGPS(GPSAltitude.Value, metadata, 6);
            TifSetGPS(GPSLatitudeRef, metadata, 1);
            TifSetGPS(GPSLatitude.Values, metadata, 2);
            TifSetGPS(GPSLongitudeRef, metadata, 3);
            TifSetGPS(GPSLongitude.Values, metadata, 4);
        }


        /// <summary>
        /// Reads a tag by the same key-to-path rule that SetInfo uses. It returns the stored
        /// object, or null when the query is not present.
        /// </summary>
        private object GetInfo(BitmapMetadata metadata, int key)
        {
            string q;
            // Keys above 4096 go under the EXIF sub-directory path and smaller keys under the
            // plain exif path. Key 37386 gives /app1/ifd/exif/subifd:{uint=37386}, while 271 gives
            // /app1/ifd/exif:{uint=271}.
            if (key > 4096)
                q = "/app1/ifd/exif/subifd:{uint=" + key.ToString() + "}";
            else
                q = "/app1/ifd/exif:{uint=" + key.ToString() + "}";
  
            if (metadata.ContainsQuery(q))
                return metadata.GetQuery(q);
            return null;
        }

        /// <summary>
        /// Skips null values. Otherwise it builds the path by the same 4096 threshold as GetInfo
        /// and writes the object unconverted, so its .NET type decides how it is stored.
        /// </summary>
        private void SetInfo(object value, BitmapMetadata metadata, int key)
        {
            if (value == null) return;

            string q;
            if (key > 4096)
                q = "/app1/ifd/exif/subifd:{uint=" + key.ToString() + "}";
            else
                q = "/app1/ifd/exif:{uint=" + key.ToString() + "}";

            metadata.SetQuery(q, value);
        }

        /// <summary>
        /// Works like SetInfo but builds paths rooted at /ifd instead of /app1/ifd.
        /// </summary>
        private void TifSetInfo(object value, BitmapMetadata metadata, int key)
        {
            if (value == null) return;

            string q;
            if (key > 4096)
                q = "/ifd/exif/subifd:{uint=" + key.ToString() + "}";
            else
                q = "/ifd/exif:{uint=" + key.ToString() + "}";

            metadata.SetQuery(q, value);
        }

        /// <summary>
        /// Every GPS key, small or large, goes under the same gps sub-directory path. Null values
        /// are skipped.
        /// </summary>
        private void SetGPS(object value, BitmapMetadata metadata, int key)
        {
            if (value == null) return;

            metadata.SetQuery("/app1/ifd/gps/subifd:{uint=" + key.ToString() + "}", value);
        }

        /// <summary>
        /// Works like SetGPS but builds the path rooted at /ifd.
        /// </summary>
        private void TifSetGPS(object value, BitmapMetadata metadata, int key)
        {
            if (value == null) return;

            metadata.SetQuery("/ifd/gps/subifd:{uint=" + key.ToString() + "}", value);
        }

        /// <summary>
        /// Serializes the public fields to indented UTF-8 XML and returns the bytes, or null if
        /// serialization fails. Private state such as each rational's _Precision is not public, so
        /// the XML leaves it out and FromArray rebuilds those structs with _Precision 0.
        /// </summary>
        public byte[] ToArray()
        {
            byte[] buffer = null;
            XmlSerializer ser = new XmlSerializer(typeof(Exif));

            try 
            {
                using (MemoryStream m = new MemoryStream())
                {
                    XmlTextWriter xtw = new XmlTextWriter(m, System.Text.Encoding.UTF8);
                    try
                    {
                        xtw.Formatting = Formatting.Indented;
                        ser.Serialize(xtw, this);

                        buffer = m.ToArray();
                    }
                    catch { }
                    finally
                    {
                        // Closing the writer also closes the MemoryStream, which is why the bytes
                        // are copied out before this point.
                        xtw.Close();
                    }
                }
            }
            catch { }

            return buffer;
        }

        /// <summary>
        /// Rebuilds an Exif from bytes made by ToArray. A null buffer or XML that fails to
        /// deserialize returns null. Fields missing from the XML keep the defaults of the
        /// parameterless constructor.
        /// </summary>
        public static Exif FromArray(byte[] buffer)
        {            
            if (buffer != null)
            {
                try
                {
                    using (MemoryStream m = new MemoryStream(buffer))
                    {
                        XmlSerializer ser = new XmlSerializer(typeof(Exif));
                        XmlTextReader xtr = new XmlTextReader(m);
                        try
                        {
                            // The finally block still runs after this return, so the reader is
                            // closed on success as well as on failure.
                            return (Exif)ser.Deserialize(xtr);
                        }
                        catch { }
                        finally
                        {
                            xtr.Close();
                        }
                    }
                }
                catch { return null; }
            }
            return null;
        }
    }
}
