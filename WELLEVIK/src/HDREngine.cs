/*
 * Declares the managed entry points into the native HDR-Engine library. Each one is a StdCall
 * P/Invoke bound by its own method name, so the runtime loads the library on the first call and
 * reports a missing library or export only then. Native objects are reached through
 * pointer-to-pointer handles such as StructHDR**, BufferHDR** and NativeAligner**, whose New or
 * Create declarations have Delete counterparts taking the same handle type. Pointer parameters
 * need an unsafe context and memory that cannot move during the call. Many functions take a cores
 * count passed straight through.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Media;
using System.Drawing;
using System.Security.Cryptography;

namespace WELLEVIK
{
    public class HDREngine
    {
        #region "DLL Import Files"

        /// <summary>
        /// No CharSet is given, so fileName is marshaled as an ANSI string, unlike the Unicode file
        /// functions in the loader region. The IntPtr result is opaque to managed code here.
        /// </summary>
        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr GetExposureFromExrFile(string fileName, int scale);

        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr GetExposureFromHdrFile(string fileName, int scale);

        #endregion

        #region "HDR Files"

        /// <summary>
        /// The frame functions take BufferHDR and TiffImage by single pointer, so callers pass
        /// addresses of values that stay in place for the call and match the native layout.
        /// </summary>
        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void GetTiffFrame1(BufferHDR* buffer, TiffImage* image);

        /// <summary>
        /// Adds a watermark pointer with its own stride, so the watermark bitmap may use a
        /// different row layout from the image.
        /// </summary>
        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void GetTiffFrameW1(BufferHDR* buffer, TiffImage* image, byte* watermark, int strideW);

        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void GetTiffFrame2(BufferHDR* buffer, TiffImage* image);

        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void GetTiffFrame3(BufferHDR* buffer, TiffImage* image);

        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void SetTiffFrame1(TiffImage* image, BufferHDR* buffer);

        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void SetTiffFrame2(TiffImage* image, BufferHDR* buffer);

        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void SetTiffFrame3(TiffImage* image, BufferHDR* buffer);

        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void CopyTiffImage(TiffImage* image, BufferRGB* buffer);

        /// <summary>
        /// Source and target sizes are both passed explicitly alongside the TiffImage pointer.
        /// </summary>
        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void ResizeTiffImage(TiffImage* image, int srcWidth, int srcHeight, int dstWidth, int dstHeight);

        #endregion

        #region "Main functions HDR procedures"

        /// <summary>
        /// Each of the four bool flags is marshaled as a 4-byte Win32 BOOL by default. str is
        /// passed as the address of the caller's pointer variable, which the native side can write;
        /// DeleteHDR takes the same handle type.
        /// </summary>
        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void NewHDR(int width, int height, int left, int right, int top, int bottom, bool hdr, bool raw, bool single, bool panorama, StructHDR** str, int cores);

        /// <summary>
        /// CreateHDR and CreateHDRFromFile share width, height, str and cores, and differ only in
        /// whether the source is typed as BufferHDR* or IntPtr.
        /// </summary>
        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void CreateHDR(BufferHDR* buffer, int width, int height, StructHDR** str, int cores);

        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void CreateHDRFromFile(IntPtr buffer, int width, int height, StructHDR** str, int cores);

        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void DeleteHDR(StructHDR** str);

        #endregion

        #region "Import Photo Files"

        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void FreeMemory(float* pointer);

        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void NewImage16(Image16* image);

        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void DeleteImage16(Image16* image);

        /// <summary>
        /// CreateTiffImage and DeleteTiffImage take the TiffImage by address, so the struct lives
        /// wherever the caller keeps it and must not move during the call.
        /// </summary>
        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void CreateTiffImage(TiffImage* image, int width, int height);

        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void DeleteTiffImage(TiffImage* image);

        #endregion

        #region "Buffer Functions"


        /// <summary>
        /// Each buffer type is created and deleted through the address of the caller's pointer
        /// variable, with one New and one Delete per type.
        /// </summary>
        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void NewBufferHDR(BufferHDR** buffer, int width, int height);

        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void NewBufferRGB(BufferRGB** buffer, int width, int height);

        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void DeleteBufferHDR(BufferHDR** buffer);

        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void DeleteBufferRGB(BufferRGB** buffer);

        #endregion

        #region "Main functions straighten and HDR method"

        /// <summary>
        /// Step1 and Step2 also have IntPtr overloads in the loader region. With no EntryPoint set,
        /// both overloads bind to the same native export, and the argument type alone decides which
        /// managed signature is used.
        /// </summary>
        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void Step1(StructHDR** str, BufferRGB** input);

        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void Step2(StructHDR** str, BufferRGB** input);

        /// <summary>
        /// Step3 takes only the StructHDR handle, while Step1 and Step2 also receive an input.
        /// </summary>
        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void Step3(StructHDR** str);

        #endregion

        #region "Update functions photo"

        /// <summary>
        /// px, py, sx and sy are int pointers the native side can write through, so they must point
        /// to live ints such as locals taken by address. resize and rescale marshal as 4-byte
        /// BOOLs.
        /// </summary>
        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void UpdatePosition(StructHDR** str, int posX, int posY, int sizeX, int sizeY, float scale,
		                    BufferHDR** buffer, int* px, int* py, int* sx, int* sy, bool resize, bool rescale, int cores);

        /// <summary>
        /// Takes a plain rectangle of x, y, width and height in place of UpdatePosition's four
        /// output pointers and two flags.
        /// </summary>
        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void UpdatePositionMask(StructHDR** str, int posX, int posY, int sizeX, int sizeY, float scale,
		                    BufferHDR** buffer, int x, int y, int width, int height, int cores);

        /// <summary>
        /// All ten ImageParameters values are copied by value on every call alongside mnumber, so
        /// changes the native side makes to them never reach the caller.
        /// </summary>
        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void UpdateParameters(BufferHDR** buffer, ImageParameters parameters, ImageParameters m1, ImageParameters m2, 
                                                          ImageParameters m3, ImageParameters m4, ImageParameters m5, ImageParameters m6, 
                                                          ImageParameters m7, ImageParameters m8, ImageParameters m9, int mnumber, int cores);

        /// <summary>
        /// The bitmap is described only by pointer and stride; no width or height accompanies it.
        /// </summary>
        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void UpdateBitmap(BufferHDR** buffer, byte* bitmap, int stride, int cores);

        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void UpdateBitmapMask(BufferHDR** buffer, byte* bitmap, int stride, int layer, int cores);

        /// <summary>
        /// Separate strides let source and destination differ in row layout, while width, height
        /// and cores are shared by both.
        /// </summary>
        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void CopyBitmap(byte* srcBitmap, int srcStride, byte* dstBitmap, int dstStride, int width, int height, int cores);

        /// <summary>
        /// ReadBitmap8 takes a BufferRGB handle, whereas WriteBitmap8 and WriteBitmapW8 take a
        /// BufferHDR handle.
        /// </summary>
        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void ReadBitmap8(BufferRGB** buffer, byte* bitmap, int stride, int cores);

        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void WriteBitmap8(BufferHDR** buffer, byte* bitmap, int stride, int cores);

        /// <summary>
        /// Same as WriteBitmap8 plus a watermark pointer and its own stride.
        /// </summary>
        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void WriteBitmapW8(BufferHDR** buffer, byte* bitmap, int stride, byte* watermark, int strideW, int cores);

        /// <summary>
        /// The source and destination handles each come with their own width and height.
        /// </summary>
        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void CreateThumbnail(BufferHDR** srcBuffer, int srcWidth, int srcHeight,
                                                         BufferHDR** dstBuffer, int dstWidth, int dstHeight, int cores);

        #endregion

        #region "Color functions"

        /// <summary>
        /// histogram is a caller-owned ColorRGB array passed by pointer with no length, so it must
        /// be large enough for everything the native side writes.
        /// </summary>
        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void UpdateHistogram(BufferHDR** buffer, int sx, int sy, ColorRGB* histogram, int cores);

        #endregion

        #region "Progress functions"

        /// <summary>
        /// The native side writes a StatusOperation pointer into the caller's variable; reading
        /// through it later sees whatever the library stores there.
        /// </summary>
        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void GetStatusPointer(StatusOperation** status);

        #endregion

        #region "Aligner functions"

        /// <summary>
        /// CreateAligner takes width, height and cores; DeleteAligner takes the same handle.
        /// </summary>
        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void CreateAligner(NativeAligner** aligner, int width, int height, int cores);

        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void DeleteAligner(NativeAligner** aligner);

        /// <summary>
        /// Average returns its float through a pointer, and Alignment takes a float of the same
        /// name by value, so the value from Average can be handed on directly.
        /// </summary>
        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void Average(NativeAligner** aligner, byte* bitmap, int stride, float* average);

        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void Alignment(NativeAligner** aligner, byte* bitmap, int stride, float average);

        #endregion

        #region "Saturation functions"

        /// <summary>
        /// Takes only a raw bitmap with its size and stride; no buffer handle is involved.
        /// </summary>
        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void IncreaseSaturation(byte* bitmap, int sx, int sy, int stride, int cores);

        #endregion

        #region "White Balance & Lateral CA Functions"

        /// <summary>
        /// r, g and b are float output pointers. GetColor passes white and hue values by value
        /// before the same three outputs.
        /// </summary>
        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void GetWhiteColor(BufferHDR** buffer, int x, int y, float* r, float* g, float* b);

        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void GetColor(BufferHDR** buffer, int x, int y, float wr, float wg, float wb,
                                                  float lwr, float lwg, float lwb, float hue, float lhue, float* r, float* g, float* b);

        #endregion

        #region "Static buffer functions"

        /// <summary>
        /// name is marshaled as ANSI. key is a byte array pinned for the call with no length
        /// argument, so its expected size is fixed on the native side.
        /// </summary>
        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void InitStaticBuffer(string name, byte[] key);

        /// <summary>
        /// CharSet.Unicode passes fileName as UTF-16, so paths outside the ANSI code page are kept
        /// intact, as in every Unicode-marked declaration below.
        /// </summary>
        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern void CreateStaticBuffers(string fileName, int cores);

        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern void OpenStaticBuffers(string fileName);

        #endregion

        #region "Color transformations"

        /// <summary>
        /// Both functions write a byte pointer into the caller's variable but report no size.
        /// </summary>
        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void GetIccBuffer(byte** buffer);

        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void GetIccBuffer2(byte** buffer);

        #endregion

        #region "Mask functions"

        /// <summary>
        /// Takes the mask rectangle, the same ten by-value ImageParameters as UpdateParameters, R,
        /// G and B floats, radius and layer, and two flags marshaled as 4-byte BOOLs.
        /// </summary>
        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void SetMask(StructHDR** str, BufferHDR* buffer, BufferHDR* tbuffer, int x1, int y1, int x2, int y2,
                                                 ImageParameters ip, ImageParameters m1, ImageParameters m2, ImageParameters m3, ImageParameters m4,
                                                 ImageParameters m5, ImageParameters m6, ImageParameters m7, ImageParameters m8, ImageParameters m9,
                                                 float R, float G, float B, int radius, int layer, bool intelligent, bool avers); 

        /// <summary>
        /// Same argument list as SetMask without the rectangle and radius.
        /// </summary>
        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void FillMask(StructHDR** str, BufferHDR* buffer, BufferHDR* tbuffer,
                                                 ImageParameters ip, ImageParameters m1, ImageParameters m2, ImageParameters m3, ImageParameters m4,
                                                 ImageParameters m5, ImageParameters m6, ImageParameters m7, ImageParameters m8, ImageParameters m9,
                                                 float R, float G, float B, int layer, bool intelligent, bool avers);

        /// <summary>
        /// InvertMask, UpdateMask and ClearMask take one layer index, CopyMask takes a source and a
        /// destination layer, and ClearMasks takes no layer.
        /// </summary>
        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void InvertMask(StructHDR** str, BufferHDR* buffer, BufferHDR* tbuffer, int layer);

        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void UpdateMask(StructHDR** str, BufferHDR* buffer, BufferHDR* tbuffer, int layer);

        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void CopyMask(StructHDR** str, BufferHDR* buffer, BufferHDR* tbuffer, int srcLayer, int dstLayer);

        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void ClearMask(StructHDR** str, BufferHDR* buffer, BufferHDR* tbuffer, int layer);

        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void ClearMasks(StructHDR** str, BufferHDR* buffer, BufferHDR* tbuffer);

        /// <summary>
        /// Takes a single ImageParameters by value and returns three floats through pointers.
        /// </summary>
        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void GetMaskColor(StructHDR** str, int x, int y, ImageParameters ip, float* r, float* g, float* b);

        #endregion

        #region "Loader functions"

        /// <summary>
        /// Two source buffers, each with its own width and height, are passed for one UnsafeImage.
        /// </summary>
        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void LoaderCreateImage16(void* buffer1, int width1, int height1, void* buffer2, int width2, int height2, UnsafeImage* image);

        /// <summary>
        /// Unlike the other loaders, no width or height is passed with the buffer.
        /// </summary>
        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void LoaderCreateImage32(IntPtr buffer, UnsafeImage* image);

        /// <summary>
        /// The typed loaders share one signature with no format argument, so the choice of function
        /// is the only thing telling the native side how to read buffer.
        /// </summary>
        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void LoaderCreateImageBgr24(IntPtr buffer, int width, int height, UnsafeImage* image);

        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void LoaderCreateImageBgr32(IntPtr buffer, int width, int height, UnsafeImage* image);

        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void LoaderCreateImageRgb24(IntPtr buffer, int width, int height, UnsafeImage* image);

        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void LoaderCreateImageRgb48(IntPtr buffer, int width, int height, UnsafeImage* image);

        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void LoaderCreateImageRgb64(IntPtr buffer, int width, int height, UnsafeImage* image);

        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void LoaderCreateImageRgb128(IntPtr buffer, int width, int height, UnsafeImage* image);

        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void LoaderCreateImageGray8(IntPtr buffer, int width, int height, UnsafeImage* image);

        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void LoaderCreateImageGray16(IntPtr buffer, int width, int height, UnsafeImage* image);

        /// <summary>
        /// Takes an explicit stride, so rows with padding can be passed as they are.
        /// </summary>
        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void LoaderCreateOtherImage(IntPtr bitmap, int sx, int sy, int stride, UnsafeImage* image);

        /// <summary>
        /// A StringBuilder marshals as a writable UTF-16 buffer sized by its Capacity, so the
        /// caller must reserve enough capacity before the call.
        /// </summary>
        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern void GetException(System.Text.StringBuilder sb);

        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void Step1(StructHDR** str, IntPtr input);

        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void Step2(StructHDR** str, IntPtr input);

        /// <summary>
        /// Each copy function takes a selected image index and a Unicode file name; the From, US
        /// and Y variants share this signature.
        /// </summary>
        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public unsafe static extern void LoaderCopyImage(UnsafeImage* image, int selectedImage, string fileName);

        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public unsafe static extern void LoaderCopyImageFrom(UnsafeImage* image, int selectedImage, string fileName);

        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public unsafe static extern void LoaderCopyImageUS(UnsafeImage* image, int selectedImage, string fileName);

        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public unsafe static extern void LoaderCopyImageFromUS(UnsafeImage* image, int selectedImage, string fileName);

        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public unsafe static extern void LoaderCopyImageY(UnsafeImage* image, int selectedImage, string fileName);

        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public unsafe static extern void LoaderCopyImageYFrom(UnsafeImage* image, int selectedImage, string fileName);

        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void LoaderResizeImage(UnsafeImage* image, int scale);

        /// <summary>
        /// Coordinates goes by pointer, so its field order must match the native struct.
        /// </summary>
        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void LoaderRotateImage(UnsafeImage* image, Coordinates* coordinates);

        /// <summary>
        /// CreateHDRFile and OpenHDRFile return an opaque IntPtr, and CloseHDRFile takes one back.
        /// </summary>
        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern IntPtr CreateHDRFile(string fileName, int width, int height);

        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern IntPtr OpenHDRFile(string fileName, int width, int height);

        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public static extern void CloseHDRFile(IntPtr buffer);

        /// <summary>
        /// The copy functions take a source and a destination IntPtr with no size argument.
        /// </summary>
        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public static extern void CopyToHDRFile(IntPtr source, IntPtr destination);

        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public static extern void CopyFromHDRFile(IntPtr source, IntPtr destination);
        #endregion

        #region "Other functions"

        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void RotateHDR(StructHDR** str, int rotate, int cores);

        /// <summary>
        /// The Coordinates pointer gives the native side access to the struct, so it must point to
        /// a live Coordinates for the whole call.
        /// </summary>
        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void Align(IntPtr buffer1, IntPtr buffer2, Coordinates* coordinates, int cores);

        /// <summary>
        /// negation is marshaled as a 4-byte BOOL.
        /// </summary>
        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public static extern void Deghosting(IntPtr buffer1, IntPtr buffer2, bool negation, int cores);

        /// <summary>
        /// image and buffer are opaque IntPtr values; only the image carries a width and height.
        /// </summary>
        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public static extern void ConvertColorProfile16(IntPtr image, int width, int height, IntPtr buffer, int cores);

        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public static extern void FillICCBuffer(IntPtr buffer, int cores);

        /// <summary>
        /// Get and Set share one signature: a BufferHDR pointer, a byte pointer with no length, a
        /// block number and cores.
        /// </summary>
        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public static extern unsafe void GetBRIVAVIKData(BufferHDR* buffer, byte* data, int block, int cores);

        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public static extern unsafe void SetBRIVAVIKData(BufferHDR* buffer, byte* data, int block, int cores);

        /// <summary>
        /// No handle is passed, so this value is not tied to any HDR object.
        /// </summary>
        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public static extern void SetCorrectValue(float value);

        /// <summary>
        /// Each profile is passed as a pointer plus its size, so callers can pin managed byte
        /// arrays with fixed and pass their lengths; SetDestinationProfile has the same shape.
        /// </summary>
        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public static extern unsafe void SetMonitorProfile(byte* srcProfile, int srcSize, byte* dstProfile, int dstSize);

        [DllImport("HDR-Engine", CallingConvention = CallingConvention.StdCall)]
        public static extern unsafe void SetDestinationProfile(byte* srcProfile, int srcSize, byte* dstProfile, int dstSize);

        #endregion
    }
}
