/*
 * Turns one or more source files into a single engine HDR state held behind a raw pointer.
 * CreateHDR runs Build on a worker thread. Build reads each file into an engine RGB buffer through
 * System.Drawing, LibTiff, a dcraw process or the engine's HDR readers, checks the sizes, can
 * align and deghost the buffers against the middle one, runs the three merge steps, and hands the
 * state over unless the build was cancelled. Progress crosses threads through fields guarded by
 * lock(this); a cancel sets a volatile flag and kills dcraw. GetHDR and RotateHDR wrap the state,
 * Save renders it, and MemFree frees it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using BitMiracle.LibTiff.Classic;

namespace WELLEVIK
{
    /// <summary>
    /// Opens the source files into one engine state, merging several exposures, hands it out as an
    /// HDR, saves it rendered with given parameters, and turns it. The engine state belongs to this
    /// object and is freed by MemFree or Dispose.
    /// </summary>
    public unsafe class Master : IDisposable
    {
        /// <summary>
        /// Passed to every multi-threaded engine call as the thread count.
        /// </summary>
        static readonly int Cores = Environment.ProcessorCount;

        /// <summary>
        /// The first field of a .brivavik file.
        /// </summary>
        const String Signature = "BRIVAVIK 1";

        /// <summary>
        /// _Files[0] decides the kind of source (.brivavik, HDR, RAW or other) for the whole set.
        /// </summary>
        private String[] _Files;
        private int _Resize;
        private bool _Alignment;
        private bool _Deghosting;
        private bool _Panorama;
        private ColorSpace _RawColorSpace;
        private int _NoiseReduction;
        private ProcessPriorityClass _Priority;

        /// <summary>
        /// Owned by this object: set only when a build ends without being cancelled, replaced by
        /// RotateHDR and cleared by MemFree; null means there is no image.
        /// </summary>
        private StructHDR* _State;
        /// <summary>
        /// A wrapper over _State that GetHDR creates when first needed; it is disposed whenever
        /// _State is turned or freed.
        /// </summary>
        private HDR _HDR;

        /// <summary>
        /// The source's metadata as XMP, carried over to the saved files.
        /// </summary>
        private Byte[] _Metadata;

        /// <summary>
        /// Volatile because Abort sets it on the UI thread while Build polls it on the worker
        /// through Check.
        /// </summary>
        private volatile bool _Abort;
        /// <summary>
        /// Holds the running dcraw process so that Abort can kill it and end a blocked read of its
        /// output.
        /// </summary>
        private Process _Dcraw;
        /// <summary>
        /// Set by Build on failure and shown by CreateHDR once the worker has ended; stays null on
        /// cancel.
        /// </summary>
        private String _Error;

        /// <summary>
        /// The file being read, named in an error.
        /// </summary>
        private String _Reading;

        /// <summary>
        /// The build's progress, written by the worker and shown by CreateHDR on the caller's thread.
        /// </summary>
        private String _Label;
        /// <summary>
        /// These are read and written only under lock(this), so CreateHDR always sees the label,
        /// maximum and value from the same Report call.
        /// </summary>
        private int _Max;
        private int _Value;

        /// <summary>
        /// colorProfile is the profile chosen in the load dialog for .hdr and .exr files, otherwise
        /// null; resize divides both sides of the image.
        /// </summary>
        public Master(String[] files, int resize, bool alignment, bool deghosting, bool panorama, ColorSpace rawColorSpace, int noiseReduction, Byte[] colorProfile, ProcessPriorityClass priority)
        {
            this._Files = files;
            // Clamped so every later division by it is valid: e.g. 0 or -2 becomes 1, which means
            // full size.
            this._Resize = Math.Max(1, resize);
            this._Alignment = alignment;
            this._Deghosting = deghosting;
            this._Panorama = panorama;
            this._RawColorSpace = rawColorSpace;
            this._NoiseReduction = noiseReduction;
            this._Priority = priority;
            this.ColorProfileData = colorProfile;
            this.ImageType = ImageType.Undefined;
        }

        /// <summary>
        /// The image's ICC profile, or null when the source has none (taken as sRGB).
        /// </summary>
        public Byte[] ColorProfileData { get; private set; }

        /// <summary>
        /// The parameters stored in a .brivavik file, with its local masks; null for other files.
        /// </summary>
        public Parameters Parameters { get; private set; }

        public ImageType ImageType { get; private set; }

        /// <summary>
        /// True once the image is built and until MemFree.
        /// </summary>
        public bool Processed
        {
            get { return this._State != null; }
        }

        /// <summary>
        /// Builds the image on a worker thread while this thread shows the progress and keeps the
        /// messages flowing. Cancel in the progress box stops the build; GetHDR then returns null.
        /// A failure is reported in a message box.
        /// </summary>
        public void CreateHDR(IProgress progress)
        {
            // A second call while an image exists does nothing, so MemFree has to run before a
            // rebuild.
            if (this.Processed)
            {
                return;
            }

            this._Abort = false;
            this._Error = null;
            // Seeds the progress fields so that Init below gets a label and a maximum of 1 before
            // the worker has written anything.
            this.Report(Language.Current.InitializingLabel, 1, 0);

            // Kept in a variable so the same delegate can be removed from the progress box when
            // the build ends.
            EventHandler cancel = delegate { this.Abort(); };
            if (progress != null)
            {
                progress.Cancel += cancel;
                progress.Init(this._Label, this._Max);
                progress.Show();
            }

            Thread worker = new Thread(this.Build);
            worker.IsBackground = true;
            // An Idle or BelowNormal process priority lowers the worker thread as well; any other
            // class leaves it at Normal.
            worker.Priority = this._Priority == ProcessPriorityClass.Idle || this._Priority == ProcessPriorityClass.BelowNormal ? ThreadPriority.BelowNormal : ThreadPriority.Normal;
            worker.Start();

            String label = null;
            int max = -1;
            int value = -1;
            do
            {
                bool changed;
                lock (this)
                {
                    // Compares with the copy taken on the previous pass, so SetValue is called
                    // only when the worker has reported something new.
                    changed = label != this._Label || max != this._Max || value != this._Value;
                    label = this._Label;
                    max = this._Max;
                    value = this._Value;
                }
                if (progress != null && changed)
                {
                    progress.SetValue(label, max, value);
                }
                // Keeps the UI responsive, which lets the Cancel button in the progress box fire
                // Abort during the build.
                Application.DoEvents();
            }
            while (!worker.Join(15));

            if (progress != null)
            {
                progress.Cancel -= cancel;
                // Processed tells the progress box whether a state was handed over.
                progress.Close(this.Processed);
                progress.Dispose();
            }

            // Read without a lock: Join has returned, so the worker's writes are complete.
            if (this._Error != null)
            {
                MessageBox.Show(this._Error, Language.Current.CreateImageLabel, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// The built image, or null when the build failed or was cancelled.
        /// </summary>
        public HDR GetHDR()
        {
            // Created on the first call after a build or a turn, and reused until RotateHDR or
            // MemFree disposes it.
            if (this._State != null && this._HDR == null)
            {
                this._HDR = new HDR(this._State);
            }
            return this._HDR;
        }

        /// <summary>
        /// Turns or flips the image and returns a new HDR for it; the previous one is disposed.
        /// </summary>
        public HDR RotateHDR(Rotate rotate)
        {
            if (this._State == null)
            {
                return null;
            }

            if (this._HDR != null)
            {
                // Dropped before the turn so that GetHDR below builds a fresh wrapper around the
                // turned state.
                this._HDR.Dispose();
                this._HDR = null;
            }

            StructHDR* state = this._State;
            // The state is passed by address and read back afterwards, so whatever pointer the
            // engine leaves there becomes _State.
            HDREngine.RotateHDR(&state, (int)rotate, Cores);
            this._State = state;

            return this.GetHDR();
        }

        /// <summary>
        /// Writes the full-size image rendered with parameters (and the current masks): a JPEG of the
        /// given quality, an 8 or 16-bit TIFF, or a .brivavik file. JPEG and TIFF are converted to
        /// sRGB when asked and get the source's metadata and the profile. A failure is reported in a
        /// message box and gives false.
        /// </summary>
        public bool Save(String path, ImageType type, int quality, bool convertProfile, Parameters parameters)
        {
            if (this._State == null)
            {
                return false;
            }

            try
            {
                // The .brivavik path skips the rendering and the profile handling below.
                if (type == ImageType.Brivavik)
                {
                    this.SaveBrivavik(path, parameters);
                    return true;
                }

                // Any other type is rejected; the exception's message, which is the type name,
                // ends up in the message box below.
                if (type != ImageType.Jpeg && type != ImageType.Tiff8Bits && type != ImageType.Tiff16Bits)
                {
                    throw new ArgumentException(type.ToString());
                }

                int width = this._State->Width;
                int height = this._State->Height;
                // A source without a profile is treated as sRGB. icc is the profile that gets
                // embedded: sRGB when converting, otherwise the source profile.
                Byte[] profile = this.ColorProfileData ?? ICC.sRGB_IEC61966_2_1.Data;
                Byte[] icc = convertProfile ? ICC.sRGB_IEC61966_2_1.Data : profile;

                // Applies the parameters to the engine buffer before any pixels are read out, so
                // both output branches below use them.
                HDR.UpdateParameters(&this._State->Buffer, parameters, true);
                if (convertProfile)
                {
                    fixed (Byte* src = profile, dst = icc)
                    {
                        // The conversion is set only for this write and reset to none in the
                        // finally block below, so later renders are not converted.
                        HDREngine.SetDestinationProfile(src, profile.Length, dst, icc.Length);
                    }
                }

                try
                {
                    if (type == ImageType.Tiff16Bits)
                    {
                        TiffImage image = new TiffImage();
                        HDREngine.CreateTiffImage(&image, width, height);
                        try
                        {
                            HDREngine.GetTiffFrame1(this._State->Buffer, &image);
                            // Each row of the 16-bit frame is width * 6 bytes (three 16-bit
                            // samples) with no padding; e.g. 4000 pixels give 24000 bytes.
                            WriteTiff(path, width, height, 16, (byte*)image.Frame, width * 6, false);
                        }
                        finally
                        {
                            HDREngine.DeleteTiffImage(&image);
                        }
                    }
                    else
                    {
                        // JPEG and 8-bit TIFF share one 24-bit rendering; the TIFF is written
                        // while the bits are locked, the JPEG only after UnlockBits.
                        using (Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb))
                        {
                            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
                            try
                            {
                                HDREngine.WriteBitmap8(&this._State->Buffer, (byte*)data.Scan0, data.Stride, Cores);
                                if (type == ImageType.Tiff8Bits)
                                {
                                    // bgr is true because Format24bppRgb stores each pixel as B,
                                    // G, R in memory.
                                    WriteTiff(path, width, height, 8, (byte*)data.Scan0, data.Stride, true);
                                }
                            }
                            finally
                            {
                                bitmap.UnlockBits(data);
                            }

                            if (type == ImageType.Jpeg)
                            {
                                EncoderParameters encoder = new EncoderParameters(1);
                                encoder.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)quality);
                                // Looks up the JPEG encoder among the installed GDI+ codecs and
                                // passes the caller's 0-100 quality to it.
                                bitmap.Save(path, Array.Find(ImageCodecInfo.GetImageEncoders(), c => c.FormatID == ImageFormat.Jpeg.Guid), encoder);
                            }
                        }
                    }
                }
                finally
                {
                    if (convertProfile)
                    {
                        HDREngine.SetDestinationProfile(null, 0, null, 0);
                    }
                }

                // The pixels are upright now, so the orientation becomes 1. ColorSpace 1 is sRGB,
                // 65535 uncalibrated.
                Byte[] xmp = this._Metadata;
                if (xmp != null)
                {
                    ExifTool.SetOrientation(ref xmp, 1);
                    // A byte-for-byte comparison: converting, or a source without a profile, gives
                    // 1; any other embedded profile gives 65535.
                    ExifTool.SetColorSpace(ref xmp, System.Linq.Enumerable.SequenceEqual(icc, ICC.sRGB_IEC61966_2_1.Data) ? 1 : 65535);
                    ExifTool.WriteMetadata(xmp, icc, path, Program.Name);
                }
                else
                {
                    // With no source metadata, only the ICC profile is added to the saved file.
                    ExifTool.WriteICCProfile(icc, path, Program.Name);
                }
                return true;
            }
            catch (Exception ex)
            {
                // Every failure, including an unsupported type, is shown here and turned into
                // false; nothing is rethrown.
                MessageBox.Show(ex.Message, Language.Current.SaveImageLabel, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Frees the image; the object stays and CreateHDR can build it again.
        /// </summary>
        public void MemFree()
        {
            if (this._HDR != null)
            {
                this._HDR.Dispose();
                this._HDR = null;
            }

            if (this._State != null)
            {
                StructHDR* state = this._State;
                // Cleared before the delete so that _State never points at freed memory.
                this._State = null;
                HDREngine.DeleteHDR(&state);
            }
        }

        public void Dispose()
        {
            this.MemFree();
        }

        /// <summary>
        /// Called from the worker; lock(this) pairs with the reading side in CreateHDR so the three
        /// values change together.
        /// </summary>
        private void Report(String label, int max, int value)
        {
            lock (this)
            {
                this._Label = label;
                this._Max = max;
                this._Value = value;
            }
        }

        private void Abort()
        {
            this._Abort = true;
            // Copied to a local because ReadRaw on the worker can clear the field at any moment.
            Process dcraw = this._Dcraw;
            if (dcraw != null)
            {
                try
                {
                    // Killing dcraw closes its output, so a read blocked in ReadRaw gets 0 and
                    // throws EndOfStreamException, which the flag set above keeps from being
                    // reported. Errors from Kill, such as the process having already exited, are
                    // ignored.
                    dcraw.Kill();
                }
                catch
                { }
            }
        }

        private void Check()
        {
            // Called between steps and once per row, so a cancel takes effect at the next check
            // and not inside an engine call.
            if (this._Abort)
            {
                throw new OperationCanceledException();
            }
        }

        /// <summary>
        /// The worker: loads the sources, aligns and deghosts them against the middle exposure,
        /// merges them (Step1 analyses, Step2 merges, Step3 finishes) and turns the result upright.
        /// </summary>
        private void Build()
        {
            // Each loaded buffer is added here at once, so the finally block frees all of them on
            // success, failure and cancel alike.
            List<IntPtr> inputs = new List<IntPtr>();
            // Owned by this method until it is handed to _State; the finally block frees whatever
            // is still held here.
            StructHDR* state = null;
            try
            {
                // A .brivavik file restores a built state directly and skips loading, alignment
                // and merging.
                if (Types.IsBrivavik(this._Files[0]))
                {
                    this._Reading = this._Files[0];
                    state = this.OpenBrivavik(this._Files[0]);
                }
                else
                {
                    int count = this._Files.Length;
                    // The middle exposure is the reference: 3 files give index 1, 4 files give
                    // index 2, and 1 file gives index 0.
                    int reference = count / 2;
                    bool hdr = Types.IsHdr(this._Files[0]);
                    bool raw = Types.IsRaw(this._Files[0]);

                    // The metadata is taken from the reference file and used later both for the
                    // orientation and for the saved files.
                    this._Metadata = ExifTool.ReadMetadata(this._Files[reference]);
                    if (raw)
                    {
                        // For RAW files the profile follows the colour space dcraw is told to
                        // produce; HDR and EXR files keep the profile passed to the constructor.
                        this.ColorProfileData = (this._RawColorSpace == ColorSpace.sRGB ? ICC.sRGB_IEC61966_2_1 : this._RawColorSpace == ColorSpace.AdobeRGB ? ICC.AdobeRGB : ICC.ProPhoto).Data;
                    }
                    else if (!hdr)
                    {
                        this.ColorProfileData = ExifTool.ReadICCProfile(this._Files[reference]);
                    }

                    for (int i = 0; i < count; i++)
                    {
                        this.Check();
                        this.Report(count > 1 ? Language.Current.LoadingImagesLabel : Language.Current.LoadingImageLabel, count, i);
                        this._Reading = this._Files[i];
                        inputs.Add(this.Load(this._Files[i]));
                    }
                    // Cleared after loading, so any later failure reports the plain exception
                    // message.
                    this._Reading = null;

                    BufferRGB* first = (BufferRGB*)inputs[0];
                    int width = first->Width;
                    int height = first->Height;
                    foreach (IntPtr input in inputs)
                    {
                        // Every buffer must match the first one; e.g. one portrait frame among
                        // landscape frames stops the build with WrongImageSizeMessage.
                        if (((BufferRGB*)input)->Width != width || ((BufferRGB*)input)->Height != height)
                        {
                            throw new InvalidDataException(Language.Current.WrongImageSizeMessage);
                        }
                    }

                    // The largest margin any shift left invalid is cropped from the merged image.
                    Coordinates margins = new Coordinates();
                    // step counts only the frames that are not the reference, so progress runs
                    // from 0 to count - 2 against a maximum of count - 1. The loop does nothing
                    // when alignment is off.
                    for (int i = 0, step = 0; this._Alignment && i < count; i++)
                    {
                        if (i != reference)
                        {
                            this.Check();
                            this.Report(Language.Current.AligningImagesLabel, count - 1, step++);
                            Coordinates c = new Coordinates();
                            HDREngine.Align(inputs[reference], inputs[i], &c, Cores);
                            // Keeps the largest shift on each side: e.g. shifts of 3 and 7 pixels
                            // on the left give a left margin of 7.
                            margins.Left = Math.Max(margins.Left, c.Left);
                            margins.Right = Math.Max(margins.Right, c.Right);
                            margins.Top = Math.Max(margins.Top, c.Top);
                            margins.Bottom = Math.Max(margins.Bottom, c.Bottom);
                        }
                    }

                    for (int i = 0, step = 0; this._Deghosting && i < count; i++)
                    {
                        if (i != reference)
                        {
                            this.Check();
                            this.Report(Language.Current.DeghostingLabel, count - 1, step++);
                            HDREngine.Deghosting(inputs[reference], inputs[i], false, Cores);
                        }
                    }

                    this.Check();
                    // count == 1 tells the engine it has a single exposure; a null state after the
                    // call is treated as running out of memory.
                    HDREngine.NewHDR(width, height, margins.Left, margins.Right, margins.Top, margins.Bottom, hdr, raw, count == 1, this._Panorama, &state, Cores);
                    if (state == null)
                    {
                        throw new OutOfMemoryException();
                    }

                    // Every input goes through Step1 before any input goes through Step2, and
                    // Step3 runs once after both loops.
                    for (int i = 0; i < count; i++)
                    {
                        this.Check();
                        this.Report(Language.Current.AnalyzingImagesLabel, count, i);
                        BufferRGB* input = (BufferRGB*)inputs[i];
                        HDREngine.Step1(&state, &input);
                    }

                    for (int i = 0; i < count; i++)
                    {
                        this.Check();
                        this.Report(Language.Current.MergingImagesLabel, count, i);
                        BufferRGB* input = (BufferRGB*)inputs[i];
                        HDREngine.Step2(&state, &input);
                    }

                    this.Check();
                    this.Report(Language.Current.ToneMappingLabel, 1, 0);
                    HDREngine.Step3(&state);

                    // dcraw turns RAW images itself; other sources are turned as their orientation
                    // tag says.
                    int orientation = ExifTool.GetOrientation(this._Metadata);
                    // Orientation 1 is already upright and EXIF defines no values above 8, so only
                    // 2 to 8 cause a turn.
                    if (!raw && orientation > 1 && orientation <= 8)
                    {
                        HDREngine.RotateHDR(&state, orientation, Cores);
                    }
                }

                // A last check, so a cancel that arrives during Step3 or the turn discards the
                // finished state, which the finally block then frees.
                this.Check();
                this._State = state;
                // Cleared after the hand-over so the finally block does not free the state that
                // _State now owns.
                state = null;
            }
            catch (OperationCanceledException)
            { }
            catch (OutOfMemoryException)
            {
                this._Error = Language.Current.NotEnoughMemoryMessage;
            }
            catch (Exception ex)
            {
                // After a cancel, errors such as the one from a killed dcraw are dropped rather
                // than shown.
                if (!this._Abort)
                {
                    // e.g. the localized reading-error line, then the file path, then the
                    // exception text, each on its own line.
                    this._Error = this._Reading != null ? String.Join(Environment.NewLine, Language.Current.ErrorReadingImageMessage, this._Reading, ex.Message) : ex.Message;
                }
            }
            finally
            {
                foreach (IntPtr input in inputs)
                {
                    BufferRGB* buffer = (BufferRGB*)input;
                    HDREngine.DeleteBufferRGB(&buffer);
                }

                if (state != null)
                {
                    HDREngine.DeleteHDR(&state);
                }
            }
        }

        /// <summary>
        /// Reads one source into an engine BufferRGB, reduced by the resize factor.
        /// </summary>
        private IntPtr Load(String file)
        {
            String extension = Path.GetExtension(file).ToLower();
            // The HDR and EXR readers apply the resize factor themselves; a zero pointer means
            // failure, and the engine's own message is thrown.
            if (Types.IsHdr(file))
            {
                this.ImageType = extension == ".exr" ? ImageType.EXR : ImageType.HDR;
                IntPtr exposure = extension == ".exr" ? HDREngine.GetExposureFromExrFile(file, this._Resize) : HDREngine.GetExposureFromHdrFile(file, this._Resize);
                if (exposure == IntPtr.Zero)
                {
                    StringBuilder sb = new StringBuilder(1024);
                    HDREngine.GetException(sb);
                    throw new InvalidDataException(sb.ToString());
                }
                return exposure;
            }

            if (Types.IsRaw(file) || Types.IsTiff(file))
            {
                return this.LoadTiffImage(file);
            }

            // Any other file is decoded by System.Drawing, which covers JPEG, PNG and the other
            // formats GDI+ can read.
            this.ImageType = Types.IsJpeg(file) ? ImageType.JPEG : extension == ".png" ? ImageType.PNG : ImageType.Other;
            using (Bitmap source = new Bitmap(file))
            {
                // Integer division: e.g. 6000 x 4000 at resize 3 gives 2000 x 1333.
                int width = source.Width / this._Resize;
                int height = source.Height / this._Resize;
                using (Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb))
                {
                    using (Graphics g = Graphics.FromImage(bitmap))
                    {
                        // Drawing into a new 24-bit bitmap both scales the image and converts any
                        // pixel format to the B, G, R bytes that ReadBitmap8 is given.
                        g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                        g.DrawImage(source, new Rectangle(0, 0, width, height));
                    }

                    BufferRGB* buffer = null;
                    HDREngine.NewBufferRGB(&buffer, width, height);
                    BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                    HDREngine.ReadBitmap8(&buffer, (byte*)data.Scan0, data.Stride, Cores);
                    bitmap.UnlockBits(data);
                    return (IntPtr)buffer;
                }
            }
        }

        /// <summary>
        /// Reads a TIFF (LibTiff) or develops a RAW file (dcraw) into 16-bit RGB, then resizes it and
        /// hands it to the engine.
        /// </summary>
        private IntPtr LoadTiffImage(String file)
        {
            TiffImage image = new TiffImage();
            try
            {
                Size size = Types.IsRaw(file) ? this.ReadRaw(file, &image) : this.ReadTiff(file, &image);
                int width = size.Width / this._Resize;
                int height = size.Height / this._Resize;
                // At resize 1 the image is copied at full size without a resample.
                if (this._Resize > 1)
                {
                    HDREngine.ResizeTiffImage(&image, size.Width, size.Height, width, height);
                }

                BufferRGB* buffer = null;
                HDREngine.NewBufferRGB(&buffer, width, height);
                HDREngine.CopyTiffImage(&image, buffer);
                return (IntPtr)buffer;
            }
            finally
            {
                // The TiffImage only stages the pixels and is freed in every case, including after
                // a successful copy into the returned buffer.
                HDREngine.DeleteTiffImage(&image);
            }
        }

        /// <summary>
        /// 16-bit RGB, RGBA or grey TIFFs in strips are read as they are; every other kind through
        /// LibTiff's 8-bit RGBA reader.
        /// </summary>
        private Size ReadTiff(String file, TiffImage* image)
        {
            using (Tiff tiff = Tiff.Open(file, "r"))
            {
                if (tiff == null)
                {
                    throw new InvalidDataException();
                }

                int width = tiff.GetField(TiffTag.IMAGEWIDTH)[0].ToInt();
                int height = tiff.GetField(TiffTag.IMAGELENGTH)[0].ToInt();
                // The defaulted reads return the TIFF default when a tag is absent, e.g. one
                // sample per pixel.
                int bits = tiff.GetFieldDefaulted(TiffTag.BITSPERSAMPLE)[0].ToInt();
                int samples = tiff.GetFieldDefaulted(TiffTag.SAMPLESPERPIXEL)[0].ToInt();
                bool contiguous = tiff.GetFieldDefaulted(TiffTag.PLANARCONFIG)[0].ToInt() == (int)PlanarConfig.CONTIG;
                this.ImageType = bits == 16 ? ImageType.TIFF16 : ImageType.TIFF8;

                HDREngine.CreateTiffImage(image, width, height);
                ushort* frame = image->Frame;
                // The fast path needs interleaved 16-bit samples in strips; 2-sample images, tiled
                // files and planar data go through the RGBA reader instead.
                if (bits == 16 && contiguous && !tiff.IsTiled() && (samples == 1 || samples >= 3))
                {
                    byte[] line = new byte[tiff.ScanlineSize()];
                    fixed (byte* l = line)
                    {
                        ushort* src = (ushort*)l;
                        for (int y = 0; y < height; y++)
                        {
                            this.Check();
                            if (!tiff.ReadScanline(line, y))
                            {
                                throw new InvalidDataException();
                            }
                            for (int x = 0; x < width; x++, frame += 3)
                            {
                                // With 4 samples (RGBA) pixel x starts at x * 4 and alpha is
                                // skipped; with 1 sample the grey value is copied to all three
                                // channels.
                                frame[0] = src[x * samples];
                                frame[1] = src[x * samples + (samples >= 3 ? 1 : 0)];
                                frame[2] = src[x * samples + (samples >= 3 ? 2 : 0)];
                            }
                        }
                    }
                }
                else
                {
                    int[] raster = new int[width * height];
                    // The RGBA reader converts any layout to 8-bit RGBA in top-left order, so the
                    // rows come out top-down.
                    if (!tiff.ReadRGBAImageOriented(width, height, raster, BitMiracle.LibTiff.Classic.Orientation.TOPLEFT))
                    {
                        throw new InvalidDataException();
                    }
                    for (int i = 0; i < raster.Length; i++, frame += 3)
                    {
                        // Multiplying by 257 spreads 0..255 over 0..65535: 255 * 257 = 65535 and
                        // 128 * 257 = 32896.
                        frame[0] = (ushort)(Tiff.GetR(raster[i]) * 257);
                        frame[1] = (ushort)(Tiff.GetG(raster[i]) * 257);
                        frame[2] = (ushort)(Tiff.GetB(raster[i]) * 257);
                    }
                }
                return new Size(width, height);
            }
        }

        /// <summary>
        /// Develops a RAW file with dcraw: linear 16-bit (-4), camera white balance (-w), output
        /// colour space from the settings (-o 1 sRGB, 2 Adobe RGB, 4 ProPhoto), wavelet noise reduction
        /// (-n) from the load dialog's 0-9, written to stdout as a PPM.
        /// </summary>
        private Size ReadRaw(String file, TiffImage* image)
        {
            this.ImageType = ImageType.Tiff16Raw;
            // Maps the setting to dcraw's -o value; any setting other than sRGB and Adobe RGB
            // becomes 4.
            int space = this._RawColorSpace == ColorSpace.sRGB ? 1 : this._RawColorSpace == ColorSpace.AdobeRGB ? 2 : 4;
            // e.g. sRGB with noise reduction 3 gives "-c -4 -w -o 1 -n 300" followed by the quoted
            // path; 0 leaves out -n.
            ProcessStartInfo info = new ProcessStartInfo("dcraw", String.Format("-c -4 -w -o {0}{1} \"{2}\"", space, this._NoiseReduction > 0 ? " -n " + this._NoiseReduction * 100 : "", file));
            info.UseShellExecute = false;
            info.CreateNoWindow = true;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;

            StringBuilder errors = new StringBuilder();
            using (Process dcraw = Process.Start(info))
            {
                this._Dcraw = dcraw;
                try
                {
                    try
                    {
                        // Setting the priority can fail, for instance when dcraw has already
                        // exited; that failure is ignored.
                        dcraw.PriorityClass = this._Priority;
                    }
                    catch
                    { }
                    // stderr is collected asynchronously so dcraw cannot stall on a full error
                    // pipe while stdout is read; the lock guards the builder against the reader
                    // thread.
                    dcraw.ErrorDataReceived += delegate(object sender, DataReceivedEventArgs e) { lock (errors) errors.AppendLine(e.Data); };
                    dcraw.BeginErrorReadLine();

                    Stream stream = dcraw.StandardOutput.BaseStream;
                    // A missing P6 header means dcraw produced no image; its stderr text, gathered
                    // after it exits, becomes the error message.
                    if (ReadToken(stream) != "P6")
                    {
                        dcraw.WaitForExit();
                        lock (errors)
                        {
                            throw new InvalidDataException(errors.ToString().Trim());
                        }
                    }
                    int width = int.Parse(ReadToken(stream));
                    int height = int.Parse(ReadToken(stream));
                    int max = int.Parse(ReadToken(stream));
                    // Only a 16-bit PPM is accepted (a maximum of 256 or more, two bytes per
                    // sample), as the -4 option asks for.
                    if (max < 256)
                    {
                        throw new InvalidDataException();
                    }

                    HDREngine.CreateTiffImage(image, width, height);
                    ushort* frame = image->Frame;
                    // One row is width pixels of three big-endian 16-bit samples: e.g. a width of
                    // 6000 gives 36000 bytes.
                    byte[] line = new byte[width * 6];
                    for (int y = 0; y < height; y++)
                    {
                        this.Check();
                        // Read on a pipe may return fewer bytes than asked, so this loops until
                        // the row is full; 0 means dcraw ended early.
                        for (int read = 0, n; read < line.Length; read += n)
                        {
                            if ((n = stream.Read(line, read, line.Length - read)) <= 0)
                            {
                                throw new EndOfStreamException();
                            }
                        }
                        // PPM samples are big-endian.
                        for (int i = 0; i < line.Length; i += 2)
                        {
                            *frame++ = (ushort)((line[i] << 8) | line[i + 1]);
                        }
                    }
                    // Waits for dcraw to exit after the last row, before the using block disposes
                    // the process.
                    dcraw.WaitForExit();
                    return new Size(width, height);
                }
                finally
                {
                    // Cleared so that Abort no longer tries to kill a process that is being
                    // disposed.
                    this._Dcraw = null;
                }
            }
        }

        /// <summary>
        /// One whitespace-delimited field of a PPM header; the single whitespace after it is consumed.
        /// </summary>
        private static String ReadToken(Stream stream)
        {
            StringBuilder token = new StringBuilder();
            // Leading whitespace is skipped; e.g. "P6\n6000 4000\n65535\n" yields P6, 6000, 4000
            // and 65535 and leaves the stream at the first pixel byte.
            for (int c = stream.ReadByte(); c >= 0; c = stream.ReadByte())
            {
                if (!Char.IsWhiteSpace((char)c))
                {
                    token.Append((char)c);
                }
                else if (token.Length > 0)
                {
                    break;
                }
            }
            return token.ToString();
        }

        /// <summary>
        /// Writes an uncompressed RGB TIFF of 8 or 16 bits per sample from rows of pixels; bgr says
        /// the rows are in System.Drawing's B,G,R order.
        /// </summary>
        private static void WriteTiff(String path, int width, int height, int bits, byte* pixels, int stride, bool bgr)
        {
            using (Tiff tiff = Tiff.Open(path, "w"))
            {
                if (tiff == null)
                {
                    throw new IOException(path);
                }

                tiff.SetField(TiffTag.IMAGEWIDTH, width);
                tiff.SetField(TiffTag.IMAGELENGTH, height);
                tiff.SetField(TiffTag.BITSPERSAMPLE, bits);
                tiff.SetField(TiffTag.SAMPLESPERPIXEL, 3);
                tiff.SetField(TiffTag.PHOTOMETRIC, Photometric.RGB);
                tiff.SetField(TiffTag.PLANARCONFIG, PlanarConfig.CONTIG);
                tiff.SetField(TiffTag.ORIENTATION, BitMiracle.LibTiff.Classic.Orientation.TOPLEFT);
                tiff.SetField(TiffTag.COMPRESSION, Compression.NONE);
                tiff.SetField(TiffTag.ROWSPERSTRIP, tiff.DefaultStripSize(0));

                // Bytes in one output row: e.g. a width of 1000 gives 3000 at 8 bits and 6000 at
                // 16 bits.
                byte[] line = new byte[width * 3 * bits / 8];
                for (int y = 0; y < height; y++)
                {
                    // Rows are taken at stride steps because bitmap rows can be padded beyond
                    // width * 3 bytes; the long cast keeps large offsets from overflowing int.
                    byte* row = pixels + (long)y * stride;
                    if (bgr)
                    {
                        // Swaps the first and third byte of each pixel to turn B, G, R into R, G,
                        // B.
                        for (int x = 0; x < line.Length; x += 3)
                        {
                            line[x] = row[x + 2];
                            line[x + 1] = row[x + 1];
                            line[x + 2] = row[x];
                        }
                    }
                    else
                    {
                        Marshal.Copy((IntPtr)row, line, 0, line.Length);
                    }

                    if (!tiff.WriteScanline(line, y))
                    {
                        throw new IOException(path);
                    }
                }
            }
        }

        /// <summary>
        /// A .brivavik file: the signature, the size, the parameters with their local masks, the
        /// metadata and the ICC profile (each as a length and bytes, -1 for none), then the engine
        /// buffer row by row (GetBRIVAVIKData), deflated.
        /// </summary>
        private void SaveBrivavik(String path, Parameters parameters)
        {
            // Cloned so that attaching the masks does not change the caller's parameters.
            Parameters saved = parameters.Clone();
            // The masks are copied into a new list, so the saved object does not share
            // Parameters.Masks.
            saved.LocalMasks = new List<Parameters>(Parameters.Masks);

            int width = this._State->Width;
            int height = this._State->Height;
            using (BinaryWriter writer = new BinaryWriter(File.Create(path)))
            {
                // BinaryWriter writes the string with a length prefix, which OpenBrivavik reads
                // back with ReadString.
                writer.Write(Signature);
                writer.Write(width);
                writer.Write(height);
                WriteBlock(writer, saved.ToArray());
                WriteBlock(writer, this._Metadata);
                WriteBlock(writer, this.ColorProfileData);
                // Flushed so the header is in the file stream before the deflate stream starts
                // writing to that same stream directly.
                writer.Flush();

                byte[] row = new byte[width * sizeof(PointHDR)];
                // leaveOpen is true, so disposing the deflate stream writes its final block
                // without closing the file; the writer closes the file afterwards.
                using (DeflateStream deflate = new DeflateStream(writer.BaseStream, CompressionLevel.Fastest, true))
                {
                    fixed (byte* r = row)
                    {
                        for (int y = 0; y < height; y++)
                        {
                            HDREngine.GetBRIVAVIKData(this._State->Buffer, r, y, Cores);
                            deflate.Write(row, 0, row.Length);
                        }
                    }
                }
            }
        }

        private StructHDR* OpenBrivavik(String file)
        {
            this.Report(Language.Current.LoadingImageLabel, 1, 0);
            using (BinaryReader reader = new BinaryReader(File.OpenRead(file)))
            {
                // BinaryWriter stores a short string as one length byte plus its characters, so a
                // file shorter than that cannot hold the signature.
                if (reader.BaseStream.Length < Signature.Length + 1 || reader.ReadString() != Signature)
                {
                    throw new InvalidDataException();
                }

                int width = reader.ReadInt32();
                int height = reader.ReadInt32();
                // Filled only for this format; for every other source Parameters stays null.
                this.Parameters = Parameters.FromArray(ReadBlock(reader));
                this._Metadata = ReadBlock(reader);
                this.ColorProfileData = ReadBlock(reader);
                this.ImageType = ImageType.Brivavik;

                BufferHDR* buffer = null;
                StructHDR* state = null;
                // The rows are filled into a temporary BufferHDR from which CreateHDR builds the
                // state; the buffer is freed whether or not that succeeds.
                HDREngine.NewBufferHDR(&buffer, width, height);
                try
                {
                    byte[] row = new byte[width * sizeof(PointHDR)];
                    using (DeflateStream deflate = new DeflateStream(reader.BaseStream, CompressionMode.Decompress, true))
                    {
                        fixed (byte* r = row)
                        {
                            for (int y = 0; y < height; y++)
                            {
                                this.Check();
                                this.Report(Language.Current.LoadingImageLabel, height, y);
                                // Deflate can return part of a row per Read, so this loops until
                                // the row is full; 0 means the file ended early.
                                for (int read = 0, n; read < row.Length; read += n)
                                {
                                    if ((n = deflate.Read(row, read, row.Length - read)) <= 0)
                                    {
                                        throw new EndOfStreamException();
                                    }
                                }
                                HDREngine.SetBRIVAVIKData(buffer, r, y, Cores);
                            }
                        }
                    }
                    HDREngine.CreateHDR(buffer, width, height, &state, Cores);
                }
                finally
                {
                    HDREngine.DeleteBufferHDR(&buffer);
                }
                return state;
            }
        }

        private static void WriteBlock(BinaryWriter writer, Byte[] data)
        {
            // -1 marks null, so ReadBlock can tell a missing block from an empty block of length
            // 0.
            writer.Write(data != null ? data.Length : -1);
            if (data != null)
            {
                writer.Write(data);
            }
        }

        private static Byte[] ReadBlock(BinaryReader reader)
        {
            int length = reader.ReadInt32();
            // Any negative length is read as null, mirroring WriteBlock.
            return length >= 0 ? reader.ReadBytes(length) : null;
        }
    }
}
