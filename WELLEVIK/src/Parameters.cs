/*
 * Holds one complete set of image-adjustment settings, used both for named presets and for masks,
 * and turns it into the ImageParameters values that carry table pointers to the image engine.
 * Static state ties the instances together: pinned lookup tables shared by every instance, a
 * single Current object that SetValues edits in place, a CurrentCopy that Reset restores, and the
 * sorted preset list. The static constructor must run first; it pins the tables, merges saved
 * presets from an XML file with freshly built built-ins, and seeds Current and CurrentCopy from
 * Default. Reading ImageParameters for a mask fills that mask's slice of the curve tables, and
 * AddPreset and RemovePreset write the whole preset list back to disk.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;

namespace WELLEVIK
{
  /// <summary>
  /// Instances are compared and hashed by Name and MaskNumberV only, so two objects with different
  /// adjustment values still count as the same preset in list lookups such as Contains and Remove.
  /// Files and byte arrays are written with XmlSerializer on this type, which writes the public
  /// read/write properties and public instance fields, LocalMasks included.
  /// </summary>
  [Serializable]
  public class Parameters : IComparable
  {
    /// <summary>
    /// Pointer into the pinned SBrightnessTable array, set once in the static constructor; the
    /// array and the pointer address the same 360 floats, so a value written through either is seen
    /// through the other.
    /// </summary>
    public unsafe static float* BrightnessTable;
    /// <summary>
    /// Managed side of BrightnessTable; it is pinned and never replaced, and assigning a new array
    /// here would leave the pointer on the old one.
    /// </summary>
    public static float[] SBrightnessTable;

    public unsafe static float* MicrodetailsTable;
    public static float[] SMicrodetailsTable;

    public unsafe static float* MicrocontrastTable;
    public static float[] SMicrocontrastTable;

    /// <summary>
    /// The static constructor points SaturationTable at SSaturationTable and HueTable at SHueTable,
    /// so the pairs are matched by name, not by the array declared next to each pointer.
    /// </summary>
    public unsafe static float* SaturationTable;
    public static float[] SHueTable;

    public unsafe static float* HueTable;
    public static float[] SSaturationTable;

    public unsafe static float* LightsBrightnessTable;
    public static float[] SLightsBrightnessTable;

    public unsafe static float* LightsMicrodetailsTable;
    public static float[] SLightsMicrodetailsTable;

    /// <summary>
    /// As above, LightsSaturationTable points at SLightsSaturationTable and LightsHueTable at
    /// SLightsHueTable, whatever the declaration order.
    /// </summary>
    public unsafe static float* LightsSaturationTable;
    public static float[] SLightsHueTable;

    public unsafe static float* LightsHueTable;
    public static float[] SLightsSaturationTable;

    /// <summary>
    /// Points at SCurveTable, 65536 * 10 ints: one 65536-entry slice per mask number, filled by
    /// Interpolation when a mask's ImageParameters is read. The R, G and B tables below use the
    /// same layout.
    /// </summary>
    public unsafe static int* CurveTable;
    public static int[] SCurveTable;

    public unsafe static int* CurveTableR;
    public static int[] SCurveTableR;

    public unsafe static int* CurveTableG;
    public static int[] SCurveTableG;

    public unsafe static int* CurveTableB;
    public static int[] SCurveTableB;

    /// <summary>
    /// Backing lists for the nine hue-indexed point lists; each starts empty, is replaced by a
    /// clone whenever its property is set, and is copied into Current by SetValues. None of them is
    /// read when ImageParameters is built.
    /// </summary>
    private System.Collections.Generic.List<PointLCH> _BrightnessPoints = new System.Collections.Generic.List<PointLCH>();
    private System.Collections.Generic.List<PointLCH> _MicrodetailsPoints = new System.Collections.Generic.List<PointLCH>();
    private System.Collections.Generic.List<PointLCH> _MicrocontrastPoints = new System.Collections.Generic.List<PointLCH>();
    private System.Collections.Generic.List<PointLCH> _SaturationPoints = new System.Collections.Generic.List<PointLCH>();
    private System.Collections.Generic.List<PointLCH> _HuePoints = new System.Collections.Generic.List<PointLCH>();
    private System.Collections.Generic.List<PointLCH> _LightsBrightnessPoints = new System.Collections.Generic.List<PointLCH>();
    private System.Collections.Generic.List<PointLCH> _LightsMicrodetailsPoints = new System.Collections.Generic.List<PointLCH>();
    private System.Collections.Generic.List<PointLCH> _LightsSaturationPoints = new System.Collections.Generic.List<PointLCH>();
    private System.Collections.Generic.List<PointLCH> _LightsHuePoints = new System.Collections.Generic.List<PointLCH>();
    /// <summary>
    /// The four curve lists are the only point lists that reach the renderer values: Interpolation
    /// turns each into one slice of its curve table.
    /// </summary>
    private System.Collections.Generic.List<PointC> _CurvePoints = new System.Collections.Generic.List<PointC>();
    private System.Collections.Generic.List<PointC> _CurvePointsR = new System.Collections.Generic.List<PointC>();
    private System.Collections.Generic.List<PointC> _CurvePointsG = new System.Collections.Generic.List<PointC>();
    private System.Collections.Generic.List<PointC> _CurvePointsB = new System.Collections.Generic.List<PointC>();

    /// <summary>
    /// Marks a changed built-in preset; LoadPresets keeps a saved entry only if this or User is
    /// set, and the static constructor then lets such a non-user entry replace the built-in of the
    /// same name.
    /// </summary>
    private bool _Modify = false;
    /// <summary>
    /// _MaskNumber selects the curve-table slice and is what MaskImageParameters searches for;
    /// _MaskNumberV is what Equals, GetHashCode, CompareTo and the labels use. The two are set
    /// separately and need not match.
    /// </summary>
    private int _MaskNumber;
    private int _MaskNumberV;

    /// <summary>
    /// Enabled by default; the value is passed unchanged into ImageParameters.Enable and is not
    /// part of identity.
    /// </summary>
    private bool _Enable = true;

    /// <summary>
    /// Only the Gamma setter writes this field, so it always holds a value rounded to two decimals;
    /// MemberwiseClone in Clone copies that already rounded value.
    /// </summary>
    private float _Gamma;

    /// <summary>
    /// Parameterless constructor used by XmlSerializer, which needs one, and by the built-in preset
    /// properties through object initializers. Only white balance and vignette midpoint get
    /// non-zero starting values; all other numbers, Gamma included, start at 0, and the flags at
    /// false except Enable.
    /// </summary>
    public Parameters()
    {
      // Neutral white balance: with all three channels at 1, ImageParameters passes them through
      // as 1, 1, 1.
      WhiteBalanceR = 1f;
      WhiteBalanceG = 1f;
      WhiteBalanceB = 1f;
      LightsWhiteBalanceR = 1f;
      LightsWhiteBalanceG = 1f;
      LightsWhiteBalanceB = 1f;
      // Vignette starts off, with amount 0 and midpoint 50; none of the built-in presets overrides
      // either value.
      VignetteAmount = 0f;
      VignetteMidpoint = 50f;
    }

    /// <summary>
    /// Mask constructor: it starts every tone curve as the identity (0,0)-(1,1), which
    /// Interpolation treats as "no curve". The parameterless constructor leaves the curve lists
    /// empty.
    /// </summary>
    public Parameters(int maskNumber, int maskNumberV)
    {
      // The same neutral starting values as the parameterless constructor, set again here because
      // this constructor does not chain to it.
      WhiteBalanceR = 1f;
      WhiteBalanceG = 1f;
      WhiteBalanceB = 1f;
      LightsWhiteBalanceR = 1f;
      LightsWhiteBalanceG = 1f;
      LightsWhiteBalanceB = 1f;
      VignetteAmount = 0f;
      VignetteMidpoint = 50f;
      // Assigned through the properties, so each list literal is cloned into the backing field;
      // these identity curves make Interpolation write only the -1 marker for this mask's slice.
      CurvePoints = new System.Collections.Generic.List<PointC> { new PointC(0, 0), new PointC(1, 1) };
      CurvePointsR = new System.Collections.Generic.List<PointC> { new PointC(0, 0), new PointC(1, 1) };
      CurvePointsG = new System.Collections.Generic.List<PointC> { new PointC(0, 0), new PointC(1, 1) };
      CurvePointsB = new System.Collections.Generic.List<PointC> { new PointC(0, 0), new PointC(1, 1) };
      // maskNumber picks this mask's curve-table slice and must stay within 0..9 for the tables
      // sized in the static constructor; maskNumberV drives the label and identity.
      _MaskNumber = maskNumber;
      _MaskNumberV = maskNumberV;
      // With Name "Mask", ToString shows "Mask n" for maskNumberV above 0, and Equals tells such
      // masks apart only by maskNumberV.
      Name = "Mask";
    }

    /// <summary>
    /// Raised by Changed with this instance as sender and null event arguments. Clone copies the
    /// handler list through MemberwiseClone, so a clone starts with the same handlers.
    /// </summary>
    public event EventHandler ParameterChanged;

    /// <summary>
    /// Part of the identity key together with MaskNumberV. Equals, GetHashCode and CompareTo call
    /// methods on it, so they throw if it is null.
    /// </summary>
    public string Name { get; set; }
    /// <summary>
    /// Marks a preset created by the user. Saved user entries are always reloaded and never remove
    /// a built-in; GetDefault looks only at Name, so this flag has no effect there.
    /// </summary>
    public bool User { get; set; }

    /// <summary>
    /// Copied by SetValues and saved with the preset; together with User it decides whether
    /// LoadPresets keeps a saved entry.
    /// </summary>
    public bool Modify
    {
      get { return _Modify; }
      set { _Modify = value; }
    }
    /// <summary>
    /// The five feature switches become bytes 1 or 0 in ImageParameters.
    /// </summary>
    public bool Light { get; set; }
    public bool Color { get; set; }
    public bool NoiseReduction { get; set; }
    public bool UnsharpMask { get; set; }
    public bool GaussianBlur { get; set; }
    /// <summary>
    /// Adjustment values are copied unchanged into ImageParameters; only Gamma, rounded on set, and
    /// the white balance channels, normalised on read, are transformed.
    /// </summary>
    public float Brightness { get; set; }
    public float LightsBrightness { get; set; }
    public float Microdetails { get; set; }
    public float LightsMicrodetails { get; set; }
    public float Contrast { get; set; }
    public float Highlights { get; set; }
    /// <summary>
    /// Gamma is stored rounded to two decimals, so 1.234 becomes 1.23 and a value read back can
    /// differ from the one set.
    /// </summary>
    public float Gamma
    {
      get { return _Gamma; }
      set { _Gamma = (float)Math.Round(value, 2); }
    }
    public float HighlightProtection { get; set; }
    public float ShadowProtection { get; set; }
    public float HighlightDetails { get; set; }
    public float Microcontrast { get; set; }
    public float Black { get; set; }
    public float Sharpening { get; set; }
    public float MidtoneContrast { get; set; }
    public float ColorSaturation { get; set; }
    public float ColorLightsSaturation { get; set; }
    public float ColorHue { get; set; }
    public float ColorLightsHue { get; set; }
    public float ColorRed { get; set; }
    public float ColorLightsRed { get; set; }
    public float ColorGreen { get; set; }
    public float ColorLightsGreen { get; set; }
    public float ColorBlue { get; set; }
    public float ColorLightsBlue { get; set; }
    public float ColorWarmth { get; set; }
    public float ColorLightsWarmth { get; set; }
    /// <summary>
    /// Raw channel multipliers, kept as entered; any scaling happens only in the copy that
    /// ImageParameters hands out, so reading them back returns the unscaled values.
    /// </summary>
    public float WhiteBalanceR { get; set; }
    public float WhiteBalanceG { get; set; }
    public float WhiteBalanceB { get; set; }
    public float LightsWhiteBalanceR { get; set; }
    public float LightsWhiteBalanceG { get; set; }
    public float LightsWhiteBalanceB { get; set; }
    /// <summary>
    /// Noise reduction, sharpening and blur amounts are passed through as they are; the built-in
    /// presets set the radii to 5 and 15 and the intensities to 0.
    /// </summary>
    public float NoiseReductionLuminance { get; set; }
    public float NoiseReductionChrominance { get; set; }
    public float UnsharpMaskIntensity { get; set; }
    public float UnsharpMaskRadius { get; set; }
    public float GaussianBlurIntensity { get; set; }
    public float GaussianBlurRadius { get; set; }
    /// <summary>
    /// Copied by SetValues and into ImageParameters; LoadPresets does not touch it.
    /// </summary>
    public float VignetteAmount { get; set; }
    public float VignetteMidpoint { get; set; }
    /// <summary>
    /// Each point-list setter stores a clone of the list it is given, so later changes to the
    /// caller's list do not reach this instance. The getter returns the stored list itself, so
    /// changes made through it do.
    /// </summary>
    public System.Collections.Generic.List<PointLCH> BrightnessPoints
    {
      get
      {
        return this._BrightnessPoints;
      }
      set
      {
        this._BrightnessPoints = PointLCH.Clone(value);
      }
    }
    public System.Collections.Generic.List<PointLCH> MicrodetailsPoints
    {
      get
      {
        return this._MicrodetailsPoints;
      }
      set
      {
        this._MicrodetailsPoints = PointLCH.Clone(value);
      }
    }
    public System.Collections.Generic.List<PointLCH> MicrocontrastPoints
    {
      get
      {
        return this._MicrocontrastPoints;
      }
      set
      {
        this._MicrocontrastPoints = PointLCH.Clone(value);
      }
    }
    public System.Collections.Generic.List<PointLCH> SaturationPoints
    {
      get
      {
        return this._SaturationPoints;
      }
      set
      {
        this._SaturationPoints = PointLCH.Clone(value);
      }
    }
    public System.Collections.Generic.List<PointLCH> HuePoints
    {
      get
      {
        return this._HuePoints;
      }
      set
      {
        this._HuePoints = PointLCH.Clone(value);
      }
    }
    public System.Collections.Generic.List<PointLCH> LightsBrightnessPoints
    {
      get
      {
        return this._LightsBrightnessPoints;
      }
      set
      {
        this._LightsBrightnessPoints = PointLCH.Clone(value);
      }
    }
    public System.Collections.Generic.List<PointLCH> LightsMicrodetailsPoints
    {
      get
      {
        return this._LightsMicrodetailsPoints;
      }
      set
      {
        this._LightsMicrodetailsPoints = PointLCH.Clone(value);
      }
    }
    public System.Collections.Generic.List<PointLCH> LightsSaturationPoints
    {
      get
      {
        return this._LightsSaturationPoints;
      }
      set
      {
        this._LightsSaturationPoints = PointLCH.Clone(value);
      }
    }
    public System.Collections.Generic.List<PointLCH> LightsHuePoints
    {
      get
      {
        return this._LightsHuePoints;
      }
      set
      {
        this._LightsHuePoints = PointLCH.Clone(value);
      }
    }
    public System.Collections.Generic.List<PointC> CurvePoints
    {
      get
      {
        return this._CurvePoints;
      }
      set
      {
        // The identity check in Interpolation looks at exactly two points in this order, so a
        // longer list or the same two points reversed is tabulated in full.
        this._CurvePoints = PointC.Clone(value);
      }
    }
    public System.Collections.Generic.List<PointC> CurvePointsR
    {
      get
      {
        return this._CurvePointsR;
      }
      set
      {
        this._CurvePointsR = PointC.Clone(value);
      }
    }
    public System.Collections.Generic.List<PointC> CurvePointsG
    {
      get
      {
        return this._CurvePointsG;
      }
      set
      {
        this._CurvePointsG = PointC.Clone(value);
      }
    }
    public System.Collections.Generic.List<PointC> CurvePointsB
    {
      get
      {
        return this._CurvePointsB;
      }
      set
      {
        this._CurvePointsB = PointC.Clone(value);
      }
    }
    /// <summary>
    /// Changing MaskNumber moves the slice that later ImageParameters reads fill; SetValues copies
    /// it into Current, so Current then writes into the source mask's slice.
    /// </summary>
    public int MaskNumber
    {
      get
      {
        return this._MaskNumber;
      }
      set
      {
        this._MaskNumber = value;
      }
    }
    /// <summary>
    /// MaskNumberV 0 means the base image in ToStringM; SetValues never copies it, so Current keeps
    /// its own value.
    /// </summary>
    public int MaskNumberV
    {
      get
      {
        return this._MaskNumberV;
      }
      set
      {
        this._MaskNumberV = value;
      }
    }

    /// <summary>
    /// A disabled mask still gets its curve slice rebuilt when ImageParameters is read; the flag is
    /// only passed on.
    /// </summary>
    public bool Enable
    {
      get { return this._Enable; }
      set { this._Enable = value; }
    }


    /// <summary>
    /// Handlers get null event arguments. For example Changed on mask 2 raises mask 2's
    /// ParameterChanged and then Current's with Current as sender; on Current it raises Current's
    /// once.
    /// </summary>
    public void Changed()
    {
      if (this.ParameterChanged != null)
        this.ParameterChanged(this, null);
      // A change to any mask is also passed on to Current's listeners; the check stops Current
      // from recursing into itself.
      if (this != Current) Current.Changed();
    }
    /// <summary>
    /// Returns the live static list, so callers add and remove masks on it directly; it starts
    /// empty and MaskImageParameters searches it by MaskNumber.
    /// </summary>
    public static System.Collections.Generic.List<Parameters> Masks
    {
      get { return _Masks; }
    }

    private static System.Collections.Generic.List<Parameters> _Masks;

    /// <summary>
    /// Returns the renderer values of the mask whose MaskNumber equals i. If none matches, returns
    /// an otherwise empty set with MaskNumber 0, and no curve tables are rebuilt in that case.
    /// </summary>
    public static ImageParameters MaskImageParameters(int i)
    {
      // Linear scan in list order; with two masks sharing a MaskNumber the earlier one wins, and
      // both would write the same curve-table slice anyway.
      for (int x = 0; x < Parameters._Masks.Count; x++)
        if (Parameters._Masks[x].MaskNumber == i)
        {
          // Reading the property here rebuilds that mask's curve slice before returning.
          return Parameters._Masks[x].ImageParameters;
        }
      return new ImageParameters { MaskNumber = 0 };
    }
    /// <summary>
    /// Builds a new snapshot on each read: scalar values are copied, white balance is normalised,
    /// and the static table pointers are attached. Because the pointers are static, every instance
    /// hands out the same tables; masks differ only through MaskNumber, which picks the curve
    /// slice. The hue-indexed float tables are attached but not filled here.
    /// </summary>
    public ImageParameters ImageParameters
    {
      get
      {
        ImageParameters par = new ImageParameters();

        // Flags become 1 for true and 0 for false.
        par.Light = (byte)(Light ? 1 : 0);
        par.Color = (byte)(Color ? 1 : 0);
        par.NoiseReduction = (byte)(NoiseReduction ? 1 : 0);
        par.UnsharpMask = (byte)(UnsharpMask ? 1 : 0);
        par.GaussianBlur = (byte)(GaussianBlur ? 1 : 0);
        // Original is a static flag shared by every instance, not a per-mask setting.
        par.Original = (byte)(Parameters.Original ? 1 : 0);
        par.Brightness = Brightness;
        par.LightsBrightness = LightsBrightness;
        par.Microdetails = Microdetails;
        par.LightsMicrodetails = LightsMicrodetails;
        par.Contrast = Contrast;
        par.Highlights = Highlights;
        // Gamma is already rounded to two decimals by its setter.
        par.Gamma = Gamma;
        par.HighlightProtection = HighlightProtection;
        par.ShadowProtection = ShadowProtection;
        par.HighlightDetails = HighlightDetails;
        par.Microcontrast = Microcontrast;
        par.Black = Black;
        par.Sharpening = Sharpening;
        par.MidtoneContrast = MidtoneContrast;
        par.ColorSaturation = ColorSaturation;
        par.ColorLightsSaturation = ColorLightsSaturation;
        par.ColorHue = ColorHue;
        par.ColorLightsHue = ColorLightsHue;
        par.ColorRed = ColorRed;
        par.ColorLightsRed = ColorLightsRed;
        par.ColorGreen = ColorGreen;
        par.ColorLightsGreen = ColorLightsGreen;
        par.ColorBlue = ColorBlue;
        par.ColorLightsBlue = ColorLightsBlue;
        par.ColorWarmth = ColorWarmth;
        par.ColorLightsWarmth = ColorLightsWarmth;
        // White balance is scaled so its largest channel becomes 1, and negative channels clamp to
        // 0. For example R=2, G=1, B=0.5 gives 1, 0.5, 0.25.
        float max = Math.Max(WhiteBalanceR, Math.Max(WhiteBalanceG, WhiteBalanceB));
        // Only a positive maximum is divided by. If every channel is zero or negative, for example
        // R=0, G=0, B=0 or R=-1, G=-2, B=-3, the neutral 1, 1, 1 is used. With R=2, G=-1, B=1 the
        // result is 1, 0 and 0.5.
        if (max > 0f)
        {
          par.WhiteBalanceR = Math.Max(0, WhiteBalanceR) / max;
          par.WhiteBalanceG = Math.Max(0, WhiteBalanceG) / max;
          par.WhiteBalanceB = Math.Max(0, WhiteBalanceB) / max;
        }
        else
        {
          par.WhiteBalanceR = 1f;
          par.WhiteBalanceG = 1f;
          par.WhiteBalanceB = 1f;
        }
        // Same normalisation for the lights white balance, with its own maximum.
        max = Math.Max(LightsWhiteBalanceR, Math.Max(LightsWhiteBalanceG, LightsWhiteBalanceB));
        if (max > 0f)
        {
          par.LightsWhiteBalanceR = Math.Max(0, LightsWhiteBalanceR) / max;
          par.LightsWhiteBalanceG = Math.Max(0, LightsWhiteBalanceG) / max;
          par.LightsWhiteBalanceB = Math.Max(0, LightsWhiteBalanceB) / max;
        }
        else
        {
          par.LightsWhiteBalanceR = 1f;
          par.LightsWhiteBalanceG = 1f;
          par.LightsWhiteBalanceB = 1f;
        }
        par.NoiseReductionLuminance = NoiseReductionLuminance;
        par.NoiseReductionChrominance = NoiseReductionChrominance;
        par.UnsharpMaskIntensity = UnsharpMaskIntensity;
        par.UnsharpMaskRadius = UnsharpMaskRadius;
        par.GaussianBlurIntensity = GaussianBlurIntensity;
        par.GaussianBlurRadius = GaussianBlurRadius;
        par.VignetteAmount = VignetteAmount;
        par.VignetteMidpoint = VignetteMidpoint;
        // MaskNumber is passed along and matches the slice filled by the threads below.
        par.MaskNumber = MaskNumber;
        par.Enable = Enable;
        unsafe
        {
          // The pointers are static and fixed for the program's life, so they are copied as they
          // are; there is no per-instance table.
          par.BrightnessTable = BrightnessTable;
          par.MicrodetailsTable = MicrodetailsTable;
          par.MicrocontrastTable = MicrocontrastTable;
          par.SaturationTable = SaturationTable;
          par.HueTable = HueTable;
          par.LightsBrightnessTable = LightsBrightnessTable;
          par.LightsMicrodetailsTable = LightsMicrodetailsTable;
          par.LightsSaturationTable = LightsSaturationTable;
          par.LightsHueTable = LightsHueTable;
          par.CurveTable = CurveTable;
          par.CurveTableR = CurveTableR;
          par.CurveTableG = CurveTableG;
          par.CurveTableB = CurveTableB;
        }
        // The four curve tables are built on separate threads and all are joined before returning,
        // so each table is complete when the renderer receives these values. Every read of this
        // property rebuilds the tables for this mask's slice.
        Thread thread1 = new Thread(
          () =>
          {
            // Each thread writes a different array, so the four never touch the same memory; each
            // captures this and reads its own curve list.
            Interpolation(CurvePoints, SCurveTable, MaskNumber);
          });
        Thread thread2 = new Thread(
          () =>
          {
            Interpolation(CurvePointsR, SCurveTableR, MaskNumber);
          });
        Thread thread3 = new Thread(
          () =>
          {
            Interpolation(CurvePointsG, SCurveTableG, MaskNumber);
          });
        Thread thread4 = new Thread(
          () =>
          {
            Interpolation(CurvePointsB, SCurveTableB, MaskNumber);
          });
        // All four are started before any Join, so they run concurrently; joining them one after
        // another still waits for every one.
        thread1.Start();
        thread2.Start();
        thread3.Start();
        thread4.Start();
        thread1.Join();
        thread2.Join();
        thread3.Join();
        thread4.Join();
        return par;
      }
    }
    /// <summary>
    /// Fills one 65536-entry slice of a shared curve table for one mask; the slice starts at
    /// maskNumber * 65536, so mask 3 writes indices 196608 to 262143. With tables sized 65536 * 10,
    /// a mask number above 9 would index past the end.
    /// </summary>
    private void Interpolation(List<PointC> list, int[] buffer, int maskNumber)
    {
      // Slice start: for example mask 2 starts at 131072 and ends at 196607.
      maskNumber *= 65536;
      // The points are compared with exact equality, so (0,0),(1,1) in that order is the only list
      // treated as identity; (0,0.001),(1,1) is tabulated in full.
      if (list.Count == 2 && list[0].X == 0 && list[0].Y == 0 &&
      list[1].X == 1 && list[1].Y == 1)
      {
        // An identity curve (exactly the points (0,0) and (1,1)) is not tabulated; only the
        // slice's first entry is set to -1 as a marker, and the other 65535 entries keep whatever
        // an earlier curve left there.
        buffer[maskNumber] = -1;
      }
      else
      {
        // The interpolator maps onto a 0..65535 square, so X runs over every 16-bit input and the
        // Y read back is the curve output in the same range, truncated to int.
        Rectangle rect = new Rectangle(0, 0, 65535, 65535);
        // A new Interpolator is built from the point list on every call, so earlier calls leave no
        // state behind.
        Interpolator interpolator = new Interpolator(list, rect, false);
        // x runs over all 65536 inputs, 0 to 65535 inclusive.
        for (int x = 0; x < 65536; x++)
        {
          // The cast truncates toward zero, so an interpolated 1234.9 is stored as 1234, and the
          // result is not clamped here. For a MaskNumber outside 0..9 the index leaves the managed
          // array, and the IndexOutOfRangeException is raised on the worker thread, not in the
          // caller.
          buffer[x + maskNumber] = (int)interpolator.Interpolate(x).Y;
        }
      }
    }

    /// <summary>
    /// The shallow copy would share the point lists with the source, so each list is reassigned
    /// through its setter, which stores a clone. LocalMasks is not reassigned and stays shared with
    /// the source.
    /// </summary>
    public Parameters Clone()
    {
      // MemberwiseClone copies every instance field, including MaskNumber, MaskNumberV, Name, the
      // ParameterChanged handler list and the LocalMasks reference.
      Parameters par = (Parameters)MemberwiseClone();
      // Each of the thirteen lists is assigned through its setter, which replaces the shared
      // reference with a clone.
      par.BrightnessPoints = BrightnessPoints;
      par.MicrodetailsPoints = MicrodetailsPoints;
      par.MicrocontrastPoints = MicrocontrastPoints;
      par.SaturationPoints = SaturationPoints;
      par.HuePoints = HuePoints;
      par.LightsBrightnessPoints = LightsBrightnessPoints;
      par.LightsMicrodetailsPoints = LightsMicrodetailsPoints;
      par.LightsSaturationPoints = LightsSaturationPoints;
      par.LightsHuePoints = LightsHuePoints;
      par.CurvePoints = CurvePoints;
      par.CurvePointsR = CurvePointsR;
      par.CurvePointsG = CurvePointsG;
      par.CurvePointsB = CurvePointsB;
      return par;
    }

    /// <summary>
    /// Identity is Name plus MaskNumberV only; two presets with the same name and mask but
    /// different values compare equal. GetHashCode and CompareTo use the same two fields, so they
    /// agree with this.
    /// </summary>
    public override bool Equals(object obj)
    {
      // Null and objects of other types give false.
      Parameters p = obj as Parameters;
      if (p != null)
      {
        // string.Equals is ordinal and case-sensitive, so "soft" and "Soft" are different presets.
        bool eq = Name.Equals(p.Name);
        if (eq) eq = _MaskNumberV.Equals(p._MaskNumberV);
        return eq;
      }
      return false;
    }

    public override int GetHashCode()
    {
      // XOR of the name's hash and MaskNumberV; for MaskNumberV 0 this is just the name's hash, so
      // built-ins hash by name alone.
      return Name.GetHashCode() ^ _MaskNumberV;
    }

    /// <summary>
    /// Built-in preset names are shown through the current language's labels. A mask with
    /// MaskNumberV above 0 is numbered; any other name is shown as it is.
    /// </summary>
    public override string ToString()
    {
      // Names are matched exactly and case-sensitively; a null Name falls to the default case and
      // is returned as null.
      switch (Name)
      {
        case "Default":
          return Language.Current.DefaultPresetLabel;
        case "Dramatic":
          return Language.Current.DramaticPresetLabel;
        case "Interior":
          return Language.Current.InteriorPresetLabel;
        case "LDR":
          return Language.Current.LDRPresetLabel;
        case "Natural":
          return Language.Current.NaturalPresetLabel;
        case "Neutral":
          return Language.Current.NeutralPresetLabel;
        case "Night":
          return Language.Current.NightPresetLabel;
        case "Soft":
          return Language.Current.SoftPresetLabel;
        // The word Mask here is fixed text, unlike ToStringM, which takes it from the language
        // labels.
        case "Mask":
          if (_MaskNumberV > 0)
          {
            return string.Format("Mask {0}", _MaskNumberV);
          }
          else
          {
            return Name;
          }
        default:
          return Name;
      }

    }

    /// <summary>
    /// Label used in mask lists: MaskNumberV 0 denotes the base image.
    /// </summary>
    public string ToStringM()
    {
      // Zero and negative values both give the base image label.
      if (_MaskNumberV > 0)
      {
        return string.Format("{0} {1}", Language.Current.MaskLabel, _MaskNumberV);
      }
      else
      {
        return Language.Current.BaseImageLabel;
      }
    }

    /// <summary>
    /// Orders by Name, then by MaskNumberV, the same two fields that Equals uses.
    /// </summary>
    public int CompareTo(object o)
    {
      Parameters p = o as Parameters;
      if (p != null)
      {
        // string.CompareTo compares with the current culture, while Equals above compares
        // ordinally.
        int i = Name.CompareTo(p.Name);
        if (i == 0) i = _MaskNumberV.CompareTo(p._MaskNumberV);
        return i;
      }
      // Null or another type sorts this instance first by returning -1.
      return -1;
    }

    /// <summary>
    /// Falls back to a new Default if no preset in the list has that name.
    /// </summary>
    public static Parameters GetParameters(string name)
    {
      // Returns the list entry itself, not a copy; SetParameters copies from it through SetValues,
      // so editing Current does not change the preset.
      foreach (Parameters p in PresetsList)
      {
        // The first name match in list order wins, so with several entries under one name the
        // result depends on the display-text sort.
        if (p.Name == name)
          return p;
      }
      // Default builds a new instance, so the fallback is never an entry of the list.
      return Parameters.Default;
    }
    /// <summary>
    /// Returns a fresh copy of the built-in preset with the same name, or null for user presets and
    /// masks.
    /// </summary>
    public static Parameters GetDefault(Parameters parameters)
    {
      // Each built-in property builds a new instance on every read, so the instance tested and the
      // instance returned are separate objects.
      if (Parameters.Default.Name == parameters.Name)
        return Parameters.Default;
      if (Parameters.Dramatic.Name == parameters.Name)
        return Parameters.Dramatic;
      if (Parameters.Interior.Name == parameters.Name)
        return Parameters.Interior;
      if (Parameters.LDR.Name == parameters.Name)
        return Parameters.LDR;
      if (Parameters.Natural.Name == parameters.Name)
        return Parameters.Natural;
      if (Parameters.Neutral.Name == parameters.Name)
        return Parameters.Neutral;
      if (Parameters.Night.Name == parameters.Name)
        return Parameters.Night;
      if (Parameters.Soft.Name == parameters.Name)
        return Parameters.Soft;
      return null;
    }

    /// <summary>
    /// Backing field for Original, a single flag copied into every ImageParameters built.
    /// </summary>
    [NonSerialized]
    private static bool _Original;

    /// <summary>
    /// Reset point: Reset copies this back into Current, and SetValues replaces it after every
    /// call.
    /// </summary>
    [NonSerialized]
    private static Parameters _CurrentCopy;

    /// <summary>
    /// The one Current object, assigned only in the static constructor; SetValues edits it in
    /// place.
    /// </summary>
    [NonSerialized]
    private static Parameters _Current;

    /// <summary>
    /// Sorted by display text; holds loaded presets and the built-ins not replaced by a loaded one.
    /// </summary>
    [NonSerialized]
    private static List<Parameters> _PresetsList;

    /// <summary>
    /// Curve tables hold ten 65536-entry slices, one per mask number 0..9, and the hue tables have
    /// one entry per degree, 0..359.
    /// </summary>
    static Parameters()
    {
      // Nine 360-entry float tables, all starting at zero.
      SBrightnessTable = new float[360];
      SMicrodetailsTable = new float[360];
      SMicrocontrastTable = new float[360];
      SHueTable = new float[360];
      SSaturationTable = new float[360];
      SLightsBrightnessTable = new float[360];
      SLightsMicrodetailsTable = new float[360];
      SLightsHueTable = new float[360];
      SLightsSaturationTable = new float[360];
      // Each curve table is 655360 ints, 2.5 MiB, so the four take 10 MiB.
      SCurveTable = new int[65536 * 10];
      SCurveTableR = new int[65536 * 10];
      SCurveTableG = new int[65536 * 10];
      SCurveTableB = new int[65536 * 10];
      // The tables stay pinned for the program's life, so the engine reads them through these pointers.
      unsafe
      {
        // Each GCHandle is discarded after taking the address and never freed, which keeps the
        // array pinned and the pointer valid.
        BrightnessTable = (float*)GCHandle.Alloc(SBrightnessTable, GCHandleType.Pinned).AddrOfPinnedObject();
        MicrodetailsTable = (float*)GCHandle.Alloc(SMicrodetailsTable, GCHandleType.Pinned).AddrOfPinnedObject();
        MicrocontrastTable = (float*)GCHandle.Alloc(SMicrocontrastTable, GCHandleType.Pinned).AddrOfPinnedObject();
        SaturationTable = (float*)GCHandle.Alloc(SSaturationTable, GCHandleType.Pinned).AddrOfPinnedObject();
        HueTable = (float*)GCHandle.Alloc(SHueTable, GCHandleType.Pinned).AddrOfPinnedObject();
        LightsBrightnessTable = (float*)GCHandle.Alloc(SLightsBrightnessTable, GCHandleType.Pinned).AddrOfPinnedObject();
        LightsMicrodetailsTable = (float*)GCHandle.Alloc(SLightsMicrodetailsTable, GCHandleType.Pinned).AddrOfPinnedObject();
        LightsSaturationTable = (float*)GCHandle.Alloc(SLightsSaturationTable, GCHandleType.Pinned).AddrOfPinnedObject();
        LightsHueTable = (float*)GCHandle.Alloc(SLightsHueTable, GCHandleType.Pinned).AddrOfPinnedObject();
        CurveTable = (int*)GCHandle.Alloc(SCurveTable, GCHandleType.Pinned).AddrOfPinnedObject();
        CurveTableR = (int*)GCHandle.Alloc(SCurveTableR, GCHandleType.Pinned).AddrOfPinnedObject();
        CurveTableG = (int*)GCHandle.Alloc(SCurveTableG, GCHandleType.Pinned).AddrOfPinnedObject();
        CurveTableB = (int*)GCHandle.Alloc(SCurveTableB, GCHandleType.Pinned).AddrOfPinnedObject();
      }

      // Starts empty; the public Masks getter returns this same list.
      _Masks = new List<Parameters>();

      // _CurrentCopy stays null only until the end of this constructor.
      _Original = false;
      _CurrentCopy = null;
      History = false;

      _PresetsList = new System.Collections.Generic.List<Parameters>();
      // Eight freshly built built-in presets, each a new instance from its property.
      List<Parameters> list = new List<Parameters>();

      list.Add(Default);
      list.Add(Dramatic);
      list.Add(Interior);
      list.Add(LDR);
      list.Add(Natural);
      list.Add(Neutral);
      list.Add(Night);
      list.Add(Soft);

      // Loaded presets come first. A loaded non-user entry (a modified built-in) replaces the
      // built-in of the same name, found through Equals, so each name appears only once.
      System.Collections.Generic.List<Parameters> l = LoadPresets();
      if (l != null)
      {
        foreach (Parameters p in l)
        {
          // A user entry never removes a built-in, so a user preset named like a built-in appears
          // beside it.
          if (!p.User)
          {
            // Contains uses Equals, so a loaded entry replaces a built-in only when both Name and
            // MaskNumberV match, and built-ins have MaskNumberV 0. Example: a saved non-user
            // "Dramatic" with MaskNumberV 0 removes the built-in Dramatic.
            if (list.Contains(p))
              list.Remove(p);
          }
          _PresetsList.Add(p);
        }
      }
      // Built-ins not replaced by a loaded entry are appended after the loaded ones, before the
      // sort.
      _PresetsList.AddRange(list);
      // Presets are sorted by display text, which depends on the language; the sort is repeated
      // when the language changes.
      _PresetsList.Sort((Parameters p1, Parameters p2) => { return p1.ToString().CompareTo(p2.ToString()); });

      // Current is a Default instance that is owned privately and is later edited in place by
      // SetValues. Each list is reassigned to itself so that its setter stores a clone of it.
      _Current = Parameters.Default;
      _Current.BrightnessPoints = _Current.BrightnessPoints;
      _Current.MicrodetailsPoints = _Current.MicrodetailsPoints;
      _Current.MicrocontrastPoints = _Current.MicrocontrastPoints;
      _Current.SaturationPoints = _Current.SaturationPoints;
      _Current.HuePoints = _Current.HuePoints;
      _Current.LightsBrightnessPoints = _Current.LightsBrightnessPoints;
      _Current.LightsMicrodetailsPoints = _Current.LightsMicrodetailsPoints;
      _Current.LightsSaturationPoints = _Current.LightsSaturationPoints;
      _Current.LightsHuePoints = _Current.LightsHuePoints;
      _Current.CurvePoints = _Current.CurvePoints;
      _Current.CurvePointsR = _Current.CurvePointsR;
      _Current.CurvePointsG = _Current.CurvePointsG;
      _Current.CurvePointsB = _Current.CurvePointsB;

      // CurrentCopy holds the state that Reset returns to.
      _CurrentCopy = _Current.Clone();
      // Re-sorts the preset list whenever Language reports a change.
      Language.LanguageChangedEvent += new EventHandler(Language_LanguageChangedEvent);
      // Source gets its own Default instance, separate from Current.
      Source = Parameters.Default;
    }
    /// <summary>
    /// List.Sort is not stable, so presets with equal display text may change places on each
    /// re-sort.
    /// </summary>
    private static void Language_LanguageChangedEvent(object sender, EventArgs e)
    {
      PresetsList.Sort((Parameters p1, Parameters p2) => { return p1.ToString().CompareTo(p2.ToString()); });
    }

    public static Parameters Source;

    /// <summary>
    /// Static flag copied into the Original byte of every ImageParameters built, whichever instance
    /// builds it.
    /// </summary>
    public static bool Original
    {
      get { return _Original; }
      set { _Original = value; }
    }

    /// <summary>
    /// Starts false and is rewritten on every SetValues call.
    /// </summary>
    public static bool History;
    /// <summary>
    /// Null only while the static constructor runs; afterwards every SetValues call replaces it
    /// with a new clone.
    /// </summary>
    public static Parameters CurrentCopy
    {
      get { return _CurrentCopy; }
    }

    /// <summary>
    /// The same object after start-up, so handlers and references to it stay valid across preset
    /// changes.
    /// </summary>
    public static Parameters Current
    {
      get { return _Current; }
    }

    /// <summary>
    /// Returns the live list; adding to it directly skips the sort and the save that AddPreset and
    /// RemovePreset do.
    /// </summary>
    public static System.Collections.Generic.List<Parameters> PresetsList
    {
      get { return _PresetsList; }
    }

    /// <summary>
    /// Returns the preset-list entry with the same name and mask as Current, or Current itself if
    /// none has them.
    /// </summary>
    public static Parameters GetCurrentParameters()
    {
      foreach (Parameters p in _PresetsList)
      {
        // Equals matches on Name and MaskNumberV; SetValues does not copy MaskNumberV, which
        // Current takes as 0 from Default, so Current matches entries with its current Name and
        // MaskNumberV 0.
        if (p.Equals(_Current))
        {
          return p;
        }
      }
      return _Current;
    }
    /// <summary>
    /// Goes through the one-argument SetValues, so History becomes false, the reset point is
    /// re-cloned from the restored state, and LocalMasksChangedEvent fires if the saved copy has
    /// local masks.
    /// </summary>
    public static void Reset()
    {
      SetValues(CurrentCopy);
    }
    /// <summary>
    /// An unknown name loads the Default values.
    /// </summary>
    public static void SetParameters(string name)
    {
      SetValues(GetParameters(name));
    }
    public static event EventHandler ParametersChangedEvent;
    /// <summary>
    /// Static notification with null sender and arguments; SetValues raises it after every field of
    /// Current is set.
    /// </summary>
    public static void ParametersChanged()
    {
      if (ParametersChangedEvent != null)
        ParametersChangedEvent(null, null);
    }
    /// <summary>
    /// Copies every value into the existing Current object, not into a new one, so references to
    /// Current stay valid. A null source means the last saved copy. History records whether the
    /// caller supplied its own reset point; without one, the new state becomes that point.
    /// </summary>
    public static void SetValues(Parameters parameters, Parameters copyParameters)
    {
      // History is decided before anything else; Reset and the one-argument overload pass null
      // here, so they set it to false.
      History = copyParameters != null;
      if (parameters == null)
        parameters = CurrentCopy;
      // Name and Modify are copied, so after loading a preset GetCurrentParameters can find that
      // preset's list entry again, as long as MaskNumberV also matches.
      Current.Modify = parameters.Modify;
      Current.Name = parameters.Name;
      Current.Light = parameters.Light;
      Current.Color = parameters.Color;
      Current.NoiseReduction = parameters.NoiseReduction;
      Current.UnsharpMask = parameters.UnsharpMask;
      Current.GaussianBlur = parameters.GaussianBlur;
      Current.Brightness = parameters.Brightness;
      Current.LightsBrightness = parameters.LightsBrightness;
      Current.Microdetails = parameters.Microdetails;
      Current.LightsMicrodetails = parameters.LightsMicrodetails;
      Current.Contrast = parameters.Contrast;
      Current.Highlights = parameters.Highlights;
      // Gamma passes through the rounding setter again, which leaves an already rounded value
      // unchanged.
      Current.Gamma = parameters.Gamma;
      Current.HighlightProtection = parameters.HighlightProtection;
      Current.ShadowProtection = parameters.ShadowProtection;
      Current.HighlightDetails = parameters.HighlightDetails;
      Current.Microcontrast = parameters.Microcontrast;
      Current.Black = parameters.Black;
      Current.Sharpening = parameters.Sharpening;
      Current.MidtoneContrast = parameters.MidtoneContrast;
      Current.ColorSaturation = parameters.ColorSaturation;
      Current.ColorLightsSaturation = parameters.ColorLightsSaturation;
      Current.ColorHue = parameters.ColorHue;
      Current.ColorLightsHue = parameters.ColorLightsHue;
      Current.ColorRed = parameters.ColorRed;
      Current.ColorLightsRed = parameters.ColorLightsRed;
      Current.ColorGreen = parameters.ColorGreen;
      Current.ColorLightsGreen = parameters.ColorLightsGreen;
      Current.ColorBlue = parameters.ColorBlue;
      Current.ColorLightsBlue = parameters.ColorLightsBlue;
      Current.ColorWarmth = parameters.ColorWarmth;
      Current.ColorLightsWarmth = parameters.ColorLightsWarmth;
      Current.WhiteBalanceR = parameters.WhiteBalanceR;
      Current.WhiteBalanceG = parameters.WhiteBalanceG;
      Current.WhiteBalanceB = parameters.WhiteBalanceB;
      Current.LightsWhiteBalanceR = parameters.LightsWhiteBalanceR;
      Current.LightsWhiteBalanceG = parameters.LightsWhiteBalanceG;
      Current.LightsWhiteBalanceB = parameters.LightsWhiteBalanceB;
      Current.NoiseReductionLuminance = parameters.NoiseReductionLuminance;
      Current.NoiseReductionChrominance = parameters.NoiseReductionChrominance;
      Current.UnsharpMaskIntensity = parameters.UnsharpMaskIntensity;
      Current.UnsharpMaskRadius = parameters.UnsharpMaskRadius;
      Current.GaussianBlurIntensity = parameters.GaussianBlurIntensity;
      Current.GaussianBlurRadius = parameters.GaussianBlurRadius;
      Current.BrightnessPoints = parameters.BrightnessPoints;
      Current.MicrodetailsPoints = parameters.MicrodetailsPoints;
      Current.MicrocontrastPoints = parameters.MicrocontrastPoints;
      Current.SaturationPoints = parameters.SaturationPoints;
      Current.HuePoints = parameters.HuePoints;
      Current.LightsBrightnessPoints = parameters.LightsBrightnessPoints;
      Current.LightsMicrodetailsPoints = parameters.LightsMicrodetailsPoints;
      Current.LightsSaturationPoints = parameters.LightsSaturationPoints;
      Current.LightsHuePoints = parameters.LightsHuePoints;
      // The point-list setters clone, so Current never shares lists with the source. MaskNumberV,
      // User and LocalMasks are not copied.
      Current.MaskNumber = parameters.MaskNumber;
      Current.CurvePoints = parameters.CurvePoints;
      Current.CurvePointsR = parameters.CurvePointsR;
      Current.CurvePointsG = parameters.CurvePointsG;
      Current.CurvePointsB = parameters.CurvePointsB;
      // Vignette settings are copied last, after the curves.
      Current.VignetteAmount = parameters.VignetteAmount;
      Current.VignetteMidpoint = parameters.VignetteMidpoint;
      // Without a given copy the reset point becomes a clone of Current as just set, so
      // SetParameters("Soft") followed by Reset returns to Soft; with a copy, Reset returns to
      // that copy instead.
      if (copyParameters == null) _CurrentCopy = _Current.Clone();
      else _CurrentCopy = copyParameters.Clone();
      // Raised only after every field is copied and the reset point is stored, so handlers see a
      // consistent Current. The instance ParameterChanged event is not raised here.
      ParametersChanged();
    }

    /// <summary>
    /// Signature for LocalMasksChangedEvent: handlers receive the source object passed to
    /// SetValues.
    /// </summary>
    public delegate void ParameterEventHandler(Parameters parameters);
    public static event ParameterEventHandler LocalMasksChangedEvent;

    /// <summary>
    /// Local mask listeners are notified only when the source has local masks, and only after
    /// Current has been updated. A null source throws on parameters.LocalMasks even though the
    /// other overload accepts null.
    /// </summary>
    public static void SetValues(Parameters parameters)
    {
      Parameters.SetValues(parameters, null);
      // On Reset the source is CurrentCopy, whose LocalMasks list is shared with the object it was
      // cloned from.
      if (parameters.LocalMasks.Count > 0)
      {
        if (LocalMasksChangedEvent != null)
          LocalMasksChangedEvent(parameters);
      }
    }

    /// <summary>
    /// Public field, so XmlSerializer writes it with each preset; it starts empty and SetValues
    /// does not copy it into Current.
    /// </summary>
    public System.Collections.Generic.List<Parameters> LocalMasks = new System.Collections.Generic.List<Parameters>();

    /// <summary>
    /// Each built-in preset property builds a new instance on every read, so callers can change the
    /// result without affecting later reads.
    /// </summary>
    public static Parameters Default
    {
      get
      {
        // Compared with the others, Default has Microdetails 30, Highlights -40, HighlightDetails
        // 50 and MidtoneContrast 50. Its hue-indexed point lists stay empty, MaskNumber and
        // MaskNumberV stay 0, and the vignette keeps the constructor's amount 0 and midpoint 50.
        return new Parameters
        {
          Name = "Default",
          User = false,
          Light = true,
          Color = true,
          NoiseReduction = true,
          UnsharpMask = true,
          GaussianBlur = true,
          Brightness = 0f,
          LightsBrightness = 0f,
          Microdetails = 30f,
          Highlights = -40f,
          LightsMicrodetails = 30f,
          Contrast = 0f,
          Gamma = 1f,
          HighlightProtection = 0f,
          ShadowProtection = 30f,
          HighlightDetails = 50f,
          Microcontrast = 20f,
          Black = 20f,
          Sharpening = 20f,
          MidtoneContrast = 50f,
          ColorSaturation = 0f,
          ColorLightsSaturation = 0f,
          ColorHue = 0f,
          ColorLightsHue = 0f,
          ColorRed = 0f,
          ColorLightsRed = 0f,
          ColorGreen = 0f,
          ColorLightsGreen = 0f,
          ColorBlue = 0f,
          ColorLightsBlue = 0f,
          ColorWarmth = 0f,
          ColorLightsWarmth = 0f,
          WhiteBalanceR = 1f,
          WhiteBalanceG = 1f,
          WhiteBalanceB = 1f,
          LightsWhiteBalanceR = 1f,
          LightsWhiteBalanceG = 1f,
          LightsWhiteBalanceB = 1f,
          NoiseReductionLuminance = 0f,
          NoiseReductionChrominance = 0f,
          UnsharpMaskIntensity = 0f,
          UnsharpMaskRadius = 5f,
          GaussianBlurIntensity = 0f,
          GaussianBlurRadius = 15f,
          CurvePoints = new System.Collections.Generic.List<PointC> { new PointC(0, 0), new PointC(1, 1) },
          CurvePointsR = new System.Collections.Generic.List<PointC> { new PointC(0, 0), new PointC(1, 1) },
          CurvePointsG = new System.Collections.Generic.List<PointC> { new PointC(0, 0), new PointC(1, 1) },
          CurvePointsB = new System.Collections.Generic.List<PointC> { new PointC(0, 0), new PointC(1, 1) },
        };
      }
    }

    /// <summary>
    /// Same as Default except for stronger detail: Microdetails and LightsMicrodetails 50,
    /// Highlights -60 and HighlightDetails 75.
    /// </summary>
    public static Parameters Dramatic
    {
      get
      {
        return new Parameters
        {
          Name = "Dramatic",
          User = false,
          Light = true,
          Color = true,
          NoiseReduction = true,
          UnsharpMask = true,
          GaussianBlur = true,
          Brightness = 0f,
          LightsBrightness = 0f,
          Microdetails = 50f,
          Highlights = -60f,
          LightsMicrodetails = 50f,
          Contrast = 0f,
          Gamma = 1f,
          HighlightProtection = 0f,
          ShadowProtection = 30f,
          HighlightDetails = 75f,
          Microcontrast = 20f,
          Black = 20f,
          Sharpening = 20f,
          MidtoneContrast = 50f,
          ColorSaturation = 0f,
          ColorLightsSaturation = 0f,
          ColorHue = 0f,
          ColorLightsHue = 0f,
          ColorRed = 0f,
          ColorLightsRed = 0f,
          ColorGreen = 0f,
          ColorLightsGreen = 0f,
          ColorBlue = 0f,
          ColorLightsBlue = 0f,
          ColorWarmth = 0f,
          ColorLightsWarmth = 0f,
          WhiteBalanceR = 1f,
          WhiteBalanceG = 1f,
          WhiteBalanceB = 1f,
          LightsWhiteBalanceR = 1f,
          LightsWhiteBalanceG = 1f,
          LightsWhiteBalanceB = 1f,
          NoiseReductionLuminance = 0f,
          NoiseReductionChrominance = 0f,
          UnsharpMaskIntensity = 0f,
          UnsharpMaskRadius = 5f,
          GaussianBlurIntensity = 0f,
          GaussianBlurRadius = 15f,
          CurvePoints = new System.Collections.Generic.List<PointC> { new PointC(0, 0), new PointC(1, 1) },
          CurvePointsR = new System.Collections.Generic.List<PointC> { new PointC(0, 0), new PointC(1, 1) },
          CurvePointsG = new System.Collections.Generic.List<PointC> { new PointC(0, 0), new PointC(1, 1) },
          CurvePointsB = new System.Collections.Generic.List<PointC> { new PointC(0, 0), new PointC(1, 1) },
        };
      }
    }

    /// <summary>
    /// Differs from Default in Microdetails 0, LightsMicrodetails 20, Highlights -25,
    /// HighlightDetails 40, Microcontrast 40, Black 0 and MidtoneContrast 30.
    /// </summary>
    public static Parameters Interior
    {
      get
      {
        return new Parameters
        {
          Name = "Interior",
          User = false,
          Light = true,
          Color = true,
          NoiseReduction = true,
          UnsharpMask = true,
          GaussianBlur = true,
          Brightness = 0f,
          LightsBrightness = 0f,
          Microdetails = 0f,
          Highlights = -25f,
          LightsMicrodetails = 20f,
          Contrast = 0f,
          Gamma = 1f,
          HighlightProtection = 0f,
          ShadowProtection = 30f,
          HighlightDetails = 40f,
          Microcontrast = 40f,
          Black = 0f,
          Sharpening = 20f,
          MidtoneContrast = 30f,
          ColorSaturation = 0f,
          ColorLightsSaturation = 0f,
          ColorHue = 0f,
          ColorLightsHue = 0f,
          ColorRed = 0f,
          ColorLightsRed = 0f,
          ColorGreen = 0f,
          ColorLightsGreen = 0f,
          ColorBlue = 0f,
          ColorLightsBlue = 0f,
          ColorWarmth = 0f,
          ColorLightsWarmth = 0f,
          WhiteBalanceR = 1f,
          WhiteBalanceG = 1f,
          WhiteBalanceB = 1f,
          LightsWhiteBalanceR = 1f,
          LightsWhiteBalanceG = 1f,
          LightsWhiteBalanceB = 1f,
          NoiseReductionLuminance = 0f,
          NoiseReductionChrominance = 0f,
          UnsharpMaskIntensity = 0f,
          UnsharpMaskRadius = 5f,
          GaussianBlurIntensity = 0f,
          GaussianBlurRadius = 15f,
          CurvePoints = new System.Collections.Generic.List<PointC> { new PointC(0, 0), new PointC(1, 1) },
          CurvePointsR = new System.Collections.Generic.List<PointC> { new PointC(0, 0), new PointC(1, 1) },
          CurvePointsG = new System.Collections.Generic.List<PointC> { new PointC(0, 0), new PointC(1, 1) },
          CurvePointsB = new System.Collections.Generic.List<PointC> { new PointC(0, 0), new PointC(1, 1) },
        };
      }
    }

    /// <summary>
    /// The only built-in with a non-zero Brightness (30); it also sets HighlightProtection 60,
    /// ShadowProtection 0, HighlightDetails 10, Highlights 0, MidtoneContrast 0, Microdetails 0 and
    /// LightsMicrodetails 20.
    /// </summary>
    public static Parameters LDR
    {
      get
      {
        return new Parameters
        {
          Name = "LDR",
          User = false,
          Light = true,
          Color = true,
          NoiseReduction = true,
          UnsharpMask = true,
          GaussianBlur = true,
          Brightness = 30f,
          LightsBrightness = 0f,
          Microdetails = 0f,
          LightsMicrodetails = 20f,
          Contrast = 0f,
          Highlights = 0f,
          Gamma = 1f,
          HighlightProtection = 60f,
          ShadowProtection = 0f,
          HighlightDetails = 10f,
          Microcontrast = 20f,
          Black = 20f,
          Sharpening = 20f,
          MidtoneContrast = 0f,
          ColorSaturation = 0f,
          ColorLightsSaturation = 0f,
          ColorHue = 0f,
          ColorLightsHue = 0f,
          ColorRed = 0f,
          ColorLightsRed = 0f,
          ColorGreen = 0f,
          ColorLightsGreen = 0f,
          ColorBlue = 0f,
          ColorLightsBlue = 0f,
          ColorWarmth = 0f,
          ColorLightsWarmth = 0f,
          WhiteBalanceR = 1f,
          WhiteBalanceG = 1f,
          WhiteBalanceB = 1f,
          LightsWhiteBalanceR = 1f,
          LightsWhiteBalanceG = 1f,
          LightsWhiteBalanceB = 1f,
          NoiseReductionLuminance = 0f,
          NoiseReductionChrominance = 0f,
          UnsharpMaskIntensity = 0f,
          UnsharpMaskRadius = 5f,
          GaussianBlurIntensity = 0f,
          GaussianBlurRadius = 15f,
          CurvePoints = new System.Collections.Generic.List<PointC> { new PointC(0, 0), new PointC(1, 1) },
          CurvePointsR = new System.Collections.Generic.List<PointC> { new PointC(0, 0), new PointC(1, 1) },
          CurvePointsG = new System.Collections.Generic.List<PointC> { new PointC(0, 0), new PointC(1, 1) },
          CurvePointsB = new System.Collections.Generic.List<PointC> { new PointC(0, 0), new PointC(1, 1) },
        };
      }
    }

    /// <summary>
    /// Lower values than Default: Microdetails and LightsMicrodetails 15, Highlights -25,
    /// HighlightDetails 30, Microcontrast 10 and MidtoneContrast 30.
    /// </summary>
    public static Parameters Natural
    {
      get
      {
        return new Parameters
        {
          Name = "Natural",
          User = false,
          Light = true,
          Color = true,
          NoiseReduction = true,
          UnsharpMask = true,
          GaussianBlur = true,
          Brightness = 0f,
          LightsBrightness = 0f,
          Microdetails = 15f,
          Highlights = -25f,
          LightsMicrodetails = 15f,
          Contrast = 0f,
          Gamma = 1f,
          HighlightProtection = 0f,
          ShadowProtection = 30f,
          HighlightDetails = 30f,
          Microcontrast = 10f,
          Black = 20f,
          Sharpening = 20f,
          MidtoneContrast = 30f,
          ColorSaturation = 0f,
          ColorLightsSaturation = 0f,
          ColorHue = 0f,
          ColorLightsHue = 0f,
          ColorRed = 0f,
          ColorLightsRed = 0f,
          ColorGreen = 0f,
          ColorLightsGreen = 0f,
          ColorBlue = 0f,
          ColorLightsBlue = 0f,
          ColorWarmth = 0f,
          ColorLightsWarmth = 0f,
          WhiteBalanceR = 1f,
          WhiteBalanceG = 1f,
          WhiteBalanceB = 1f,
          LightsWhiteBalanceR = 1f,
          LightsWhiteBalanceG = 1f,
          LightsWhiteBalanceB = 1f,
          NoiseReductionLuminance = 0f,
          NoiseReductionChrominance = 0f,
          UnsharpMaskIntensity = 0f,
          UnsharpMaskRadius = 5f,
          GaussianBlurIntensity = 0f,
          GaussianBlurRadius = 15f,
          CurvePoints = new System.Collections.Generic.List<PointC> { new PointC(0, 0), new PointC(1, 1) },
          CurvePointsR = new System.Collections.Generic.List<PointC> { new PointC(0, 0), new PointC(1, 1) },
          CurvePointsG = new System.Collections.Generic.List<PointC> { new PointC(0, 0), new PointC(1, 1) },
          CurvePointsB = new System.Collections.Generic.List<PointC> { new PointC(0, 0), new PointC(1, 1) },
        };
      }
    }

    /// <summary>
    /// Every adjustment is 0, so this preset differs from a parameterless-constructed instance only
    /// in its Name, Gamma 1, the enabled feature switches, the unsharp and blur radii of 5 and 15,
    /// and the identity curves.
    /// </summary>
    public static Parameters Neutral
    {
      get
      {
        return new Parameters
        {
          Name = "Neutral",
          User = false,
          Light = true,
          Color = true,
          NoiseReduction = true,
          UnsharpMask = true,
          GaussianBlur = true,
          Brightness = 0f,
          LightsBrightness = 0f,
          Microdetails = 0f,
          LightsMicrodetails = 0f,
          Contrast = 0f,
          Highlights = 0f,
          Gamma = 1f,
          HighlightProtection = 0f,
          ShadowProtection = 0f,
          HighlightDetails = 0f,
          Microcontrast = 0f,
          Black = 0f,
          Sharpening = 0f,
          MidtoneContrast = 0f,
          ColorSaturation = 0f,
          ColorLightsSaturation = 0f,
          ColorHue = 0f,
          ColorLightsHue = 0f,
          ColorRed = 0f,
          ColorLightsRed = 0f,
          ColorGreen = 0f,
          ColorLightsGreen = 0f,
          ColorBlue = 0f,
          ColorLightsBlue = 0f,
          ColorWarmth = 0f,
          ColorLightsWarmth = 0f,
          WhiteBalanceR = 1f,
          WhiteBalanceG = 1f,
          WhiteBalanceB = 1f,
          LightsWhiteBalanceR = 1f,
          LightsWhiteBalanceG = 1f,
          LightsWhiteBalanceB = 1f,
          NoiseReductionLuminance = 0f,
          NoiseReductionChrominance = 0f,
          UnsharpMaskIntensity = 0f,
          UnsharpMaskRadius = 5f,
          GaussianBlurIntensity = 0f,
          GaussianBlurRadius = 15f,
          CurvePoints = new System.Collections.Generic.List<PointC> { new PointC(0, 0), new PointC(1, 1) },
          CurvePointsR = new System.Collections.Generic.List<PointC> { new PointC(0, 0), new PointC(1, 1) },
          CurvePointsG = new System.Collections.Generic.List<PointC> { new PointC(0, 0), new PointC(1, 1) },
          CurvePointsB = new System.Collections.Generic.List<PointC> { new PointC(0, 0), new PointC(1, 1) },
        };
      }
    }

    /// <summary>
    /// The only built-in with non-zero Contrast (30) and a negative HighlightProtection (-50); it
    /// also has the highest LightsMicrodetails (100) and Microcontrast (75).
    /// </summary>
    public static Parameters Night
    {
      get
      {
        return new Parameters
        {
          Name = "Night",
          User = false,
          Light = true,
          Color = true,
          NoiseReduction = true,
          UnsharpMask = true,
          GaussianBlur = true,
          Brightness = 0f,
          LightsBrightness = 0f,
          Microdetails = 50f,
          Highlights = -40f,
          LightsMicrodetails = 100f,
          Contrast = 30f,
          Gamma = 1f,
          HighlightProtection = -50f,
          ShadowProtection = 25f,
          HighlightDetails = 50f,
          Microcontrast = 75f,
          Black = 0f,
          Sharpening = 20f,
          MidtoneContrast = 25f,
          ColorSaturation = 0f,
          ColorLightsSaturation = 0f,
          ColorHue = 0f,
          ColorLightsHue = 0f,
          ColorRed = 0f,
          ColorLightsRed = 0f,
          ColorGreen = 0f,
          ColorLightsGreen = 0f,
          ColorBlue = 0f,
          ColorLightsBlue = 0f,
          ColorWarmth = 0f,
          ColorLightsWarmth = 0f,
          WhiteBalanceR = 1f,
          WhiteBalanceG = 1f,
          WhiteBalanceB = 1f,
          LightsWhiteBalanceR = 1f,
          LightsWhiteBalanceG = 1f,
          LightsWhiteBalanceB = 1f,
          NoiseReductionLuminance = 0f,
          NoiseReductionChrominance = 0f,
          UnsharpMaskIntensity = 0f,
          UnsharpMaskRadius = 5f,
          GaussianBlurIntensity = 0f,
          GaussianBlurRadius = 15f,
          CurvePoints = new System.Collections.Generic.List<PointC> { new PointC(0, 0), new PointC(1, 1) },
          CurvePointsR = new System.Collections.Generic.List<PointC> { new PointC(0, 0), new PointC(1, 1) },
          CurvePointsG = new System.Collections.Generic.List<PointC> { new PointC(0, 0), new PointC(1, 1) },
          CurvePointsB = new System.Collections.Generic.List<PointC> { new PointC(0, 0), new PointC(1, 1) },
        };
      }
    }

    /// <summary>
    /// Same values as Natural except that Microdetails, LightsMicrodetails and Microcontrast are 0.
    /// </summary>
    public static Parameters Soft
    {
      get
      {
        return new Parameters
        {
          Name = "Soft",
          User = false,
          Light = true,
          Color = true,
          NoiseReduction = true,
          UnsharpMask = true,
          GaussianBlur = true,
          Brightness = 0f,
          LightsBrightness = 0f,
          Microdetails = 0f,
          Highlights = -25f,
          LightsMicrodetails = 0f,
          Contrast = 0f,
          Gamma = 1f,
          HighlightProtection = 0f,
          ShadowProtection = 30f,
          HighlightDetails = 30f,
          Microcontrast = 0f,
          Black = 20f,
          Sharpening = 20f,
          MidtoneContrast = 30f,
          ColorSaturation = 0f,
          ColorLightsSaturation = 0f,
          ColorHue = 0f,
          ColorLightsHue = 0f,
          ColorRed = 0f,
          ColorLightsRed = 0f,
          ColorGreen = 0f,
          ColorLightsGreen = 0f,
          ColorBlue = 0f,
          ColorLightsBlue = 0f,
          ColorWarmth = 0f,
          ColorLightsWarmth = 0f,
          WhiteBalanceR = 1f,
          WhiteBalanceG = 1f,
          WhiteBalanceB = 1f,
          LightsWhiteBalanceR = 1f,
          LightsWhiteBalanceG = 1f,
          LightsWhiteBalanceB = 1f,
          NoiseReductionLuminance = 0f,
          NoiseReductionChrominance = 0f,
          UnsharpMaskIntensity = 0f,
          UnsharpMaskRadius = 5f,
          GaussianBlurIntensity = 0f,
          GaussianBlurRadius = 15f,
          CurvePoints = new System.Collections.Generic.List<PointC> { new PointC(0, 0), new PointC(1, 1) },
          CurvePointsR = new System.Collections.Generic.List<PointC> { new PointC(0, 0), new PointC(1, 1) },
          CurvePointsG = new System.Collections.Generic.List<PointC> { new PointC(0, 0), new PointC(1, 1) },
          CurvePointsB = new System.Collections.Generic.List<PointC> { new PointC(0, 0), new PointC(1, 1) },
        };
      }
    }
    /// <summary>
    /// User presets file in the user's roaming application data folder. The folder is not created
    /// here.
    /// </summary>
    private static string _File
    {
      get
      {
        // Joins the folder path with a subfolder and file name by plain string concatenation,
        // using backslash separators.
        return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) +
          @"\BRIVAVIK-HDR\" + "Presets2.xml";
      }
    }

    /// <summary>
    /// Writes only this instance, overwriting fileName; unlike SavePresets it lets errors reach the
    /// caller. XmlSerializer skips static members and the get-only ImageParameters property, so
    /// writing a preset does not rebuild curve tables.
    /// </summary>
    public void Serialize(string fileName)
    {
      XmlSerializer serializer = new XmlSerializer(typeof(Parameters));

      XmlTextWriter writer = new XmlTextWriter(fileName, Encoding.UTF8);
      try
      {
        writer.Formatting = Formatting.Indented;
        serializer.Serialize(writer, this);
      }
      finally
      {
        // Closed in finally, so a failed write still releases the file but may leave it partly
        // written.
        writer.Close();
      }
    }

    /// <summary>
    /// Errors from opening or parsing the file reach the caller; the result is a new instance, and
    /// nothing here puts it into the preset list or into Current.
    /// </summary>
    public static Parameters Deserialize(string fileName)
    {
      Parameters parameters = null;
      XmlSerializer serializer = new XmlSerializer(typeof(Parameters));
      // Read file
      XmlTextReader reader = new XmlTextReader(fileName);
      // External entity resolution is switched off so that deserializing never fetches DTDs or
      // entities referenced by the file.
      reader.XmlResolver = null;
      try
      {
        parameters = (Parameters)serializer.Deserialize(reader);
      }
      finally
      {
        reader.Close();
      }
      return parameters;
    }

    /// <summary>
    /// Write failures, such as a missing folder or a locked file, are swallowed, so a failed save
    /// leaves the in-memory list changed but not persisted.
    /// </summary>
    private static void SavePresets()
    {
      // Writes the whole PresetsList, built-ins included; LoadPresets later drops every entry that
      // has neither User nor Modify set, so unchanged built-ins come from the code, not the file.
      XmlSerializer serializer = new XmlSerializer(typeof(System.Collections.Generic.List<Parameters>));
      try
      {
        // Creating the writer truncates any existing file, so a failure during serialization can
        // leave it partly written or empty.
        XmlTextWriter writer = new XmlTextWriter(_File, Encoding.UTF8);
        try
        {
          writer.Formatting = Formatting.Indented;
          serializer.Serialize(writer, PresetsList);
        }
        catch
        {
        }
        finally
        {
          writer.Close();
        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// Only user presets and modified built-ins are kept. Any read or parse error is swallowed and
    /// yields whatever was gathered so far, possibly an empty list, so startup never fails on a bad
    /// file.
    /// </summary>
    private static System.Collections.Generic.List<Parameters> LoadPresets()
    {
      System.Collections.Generic.List<Parameters> list = new System.Collections.Generic.List<Parameters>();
      // No file gives an empty list, and the static constructor then uses only the built-ins.
      if (File.Exists(_File))
      {
        XmlSerializer serializer = new XmlSerializer(typeof(System.Collections.Generic.List<Parameters>));
        // The reader is created outside the try, so only errors raised inside it are swallowed by
        // the catch below.
        XmlTextReader reader = new XmlTextReader(_File);
        reader.XmlResolver = null;
        try
        {
          System.Collections.Generic.List<Parameters> presets =
              (System.Collections.Generic.List<Parameters>)serializer.Deserialize(reader);
          foreach (Parameters par in presets)
          {
            // Unchanged built-ins written by SavePresets are skipped here.
            if (par.User || par.Modify)
            {
              // Entries with no main curve points get identity curves on all four channels; the R,
              // G and B curves are replaced too, even if they had points.
              if (par.CurvePoints.Count == 0)
              {
                par.CurvePoints =
                  new System.Collections.Generic.List<PointC> { new PointC(0, 0), new PointC(1, 1) };
                par.CurvePointsR =
                  new System.Collections.Generic.List<PointC> { new PointC(0, 0), new PointC(1, 1) };
                par.CurvePointsG =
                  new System.Collections.Generic.List<PointC> { new PointC(0, 0), new PointC(1, 1) };
                par.CurvePointsB =
                  new System.Collections.Generic.List<PointC> { new PointC(0, 0), new PointC(1, 1) };
              }
              list.Add(par);
            }
          }
        }
        catch
        {
        }
        finally
        {
          reader.Close();
        }
      }
      return list;
    }

    /// <summary>
    /// The list is re-sorted by display text and the whole list is written out, built-in presets
    /// included.
    /// </summary>
    public static void AddPreset(Parameters parameters)
    {
      // There is no duplicate check: adding a preset equal to an existing one by Name and
      // MaskNumberV leaves both in the list.
      PresetsList.Add(parameters);
      PresetsList.Sort((Parameters p1, Parameters p2) => { return p1.ToString().CompareTo(p2.ToString()); });
      SavePresets();
    }

    /// <summary>
    /// List.Remove uses Equals, so it removes the first entry with the same Name and MaskNumberV,
    /// which need not be the very object passed; a missing entry leaves the list as it is, and the
    /// file is written either way.
    /// </summary>
    public static void RemovePreset(Parameters parameters)
    {
      PresetsList.Remove(parameters);
      SavePresets();
    }

    /// <summary>
    /// Returns null if serializing fails. The buffer is taken before the writer is closed, so it
    /// holds only what the writer has already flushed into the stream.
    /// </summary>
    public virtual byte[] ToArray()
    {
      // Stays null if anything fails, and the caller then gets null.
      byte[] buf = null;
      XmlSerializer serializer = new XmlSerializer(typeof(Parameters));
      try
      {
        using (MemoryStream ms = new MemoryStream())
        {
          XmlTextWriter writer = new XmlTextWriter(ms, Encoding.UTF8);
          try
          {
            writer.Formatting = Formatting.Indented;
            serializer.Serialize(writer, this);
            buf = ms.ToArray();
          }
          catch
          {
          }
          finally
          {
            writer.Close();
          }
        }
      }
      catch
      {
      }
      return buf;
    }

    /// <summary>
    /// Returns null for a null buffer or any parse failure; a failure inside the inner try also
    /// reaches the final null return.
    /// </summary>
    public static Parameters FromArray(byte[] buffer)
    {
      if (buffer != null)
      {
        try
        {
          using (MemoryStream ms = new MemoryStream(buffer))
          {
            // Each call builds its own serializer over a stream that wraps the given bytes;
            // reading does not change the buffer.
            XmlSerializer serializer = new XmlSerializer(typeof(Parameters));
            XmlTextReader reader = new XmlTextReader(ms);
            // As in Deserialize, entity resolution is off for this byte-array input.
            reader.XmlResolver = null;
            try
            {
              return (Parameters)serializer.Deserialize(reader);
            }
            catch
            {
            }
            finally
            {
              reader.Close();
            }
          }
        }
        catch
        {
          return null;
        }
      }
      return null;
    }
  }
}
