/*
 * Stand-in for the native HDR-Engine library (libHDR-Engine.so), the product's tone-mapping engine, which is
 * not rebuilt. It exports what the program calls through DllImport("HDR-Engine") (HDREngine.cs, MapBuffer*.cs),
 * each as the plain version of its name, computed from its input. Calling convention: C (StdCall is the C
 * convention on x86-64/arm64 Linux); a C# bool arrives as a 4-byte int; C# structs are mirrored below.
 *
 * Pixel data. BufferRGB holds the input exposures as ColorRGB floats. BufferHDR holds PointHDR pixels:
 *   R,G,B = linear scene colour, log2-encoded: v = (log2(x) + 20) * 2048 (0 = black); Y = the same of its
 *   luminance (0.299 R + 0.587 G + 0.114 B); LY = the tone-compressed luminance 0..1 (gamma 2.2, 16 bit);
 *   OY,U,V = the rendered red, green, blue (16 bit, display-encoded) written by UpdateParameters;
 *   M1..M9 = weight of mask layer 1..9 (0..255). CY, MY, SY, M0 are unused.
 *
 * Exports:
 *   GetStatusPointer(&s): hands out the one persistent StatusOperation: Counter counts finished merge steps,
 *     ErrorCode is 1 after a failed call, Version 1, Registered stays 0 (the licence check stays in force).
 *   InitStaticBuffer(name, key): accepted; nothing in the stand-in registers a key, Registered stays 0.
 *   GetException(sb): the last error text (UTF-16, at most 255 characters), "" when none.
 *   NewBufferHDR/DeleteBufferHDR, NewBufferRGB/DeleteBufferRGB(&b[, w, h]): allocate zeroed / free, *b = NULL.
 *   ReadBitmap8(&b, bmp, stride): 24bpp B,G,R bitmap of b's size -> b, byte/255.
 *   GetExposureFromHdrFile/GetExposureFromExrFile(file, scale): reads .hdr (stb_image) / .exr (OpenEXR) into a
 *     new BufferRGB of linear values, box-reduced by the integer scale; NULL on failure.
 *   Align(ref, mov, &c): BufferRGB* pair; integer shift search on median-threshold bitmaps of the reduced
 *     luminance, coarse to fine (reach 1/16 of the smaller side; a pixel with a channel clipped (within 2 % of
 *     0 or 1) in either frame is left out of the comparison and of the thresholds, which are taken over the
 *     overlap; a level where fewer than 1 % of the overlap's pixels are compared away from the thresholds keeps
 *     its estimate); shifts mov in place onto ref (edges copied from the nearest pixel) and writes the corners of
 *     mov in ref's frame and the margins left without data into c.
 *   Deghosting(ref, mov, negation): where mov, brought to ref's exposure, differs from ref by more than 30 %,
 *     mov's pixel becomes ref's brought to mov's exposure (negation: the other way round).
 *   NewHDR(w,h,left,right,top,bottom,hdr,raw,single,panorama,&str): a state for w x h inputs cropped by the
 *     margins (panorama: not cropped; the edges Align filled stay). Step1(&str,&b) per input: its brightness
 *     relative to the previous input (ratio of the mean luminance where both are well exposed). Step2(&str,&b)
 *     per input, same order: adds the input divided by its relative exposure, weighted by a hat function on its
 *     encoded value. Step3(&str): the weighted average; several inputs, or hdr or raw ones, are scaled to a
 *     log-average of 0.18 and compressed with Reinhard's operator (white = 99.5th percentile, at least 1); a
 *     single gamma input stays as it is. Inputs are sRGB-encoded unless hdr or raw says linear. Status.Abort
 *     set: Step2 adds nothing.
 *   CreateHDR(b, w, h, &str): a state holding a copy of b. DeleteHDR(&str): frees it and its buffers.
 *   RotateHDR(&str, code): applies an EXIF orientation code (2 mirror, 3 half turn, 4 flip, 5 transpose,
 *     6 right, 7 transverse, 8 left) to the image and its masks; CBuffer and TBuffer are freed.
 *   UpdatePosition(&str, x, y, w, h, scale, &b, &px,&py,&sx,&sy, ...): the image seen at scale (<= 1) as
 *     SW x SH; the rectangle clamped into it is box-filtered from the full image into b (allocated when NULL
 *     or of another size); writes the rectangle and str->Scale.
 *   CreateThumbnail(&src, sw, sh, &dst, dw, dh): box filter of every field into dst (allocated as needed).
 *   UpdateParameters(&b, p, m1..m9, mnumber): renders OY,U,V of every pixel from R,G,B and LY. t = LY/65535 weighs
 *     each Lights value (LightsBrightness, LightsMicrodetails, ColorLights*: the plain twin's adjustment times t; the
 *     white balance goes from WhiteBalance toward LightsWhiteBalance by t). The hue tables (Brightness, Microdetails,
 *     Microcontrast, Saturation, Hue and the Lights ones) add their value at the pixel's hue bin (HSV, 0..359), times
 *     its HSV saturation, to the matching slider. In order: tone compression; white balance; Brightness (2^(B/50));
 *     ColorRed/Green/Blue (2^(v/100) on that channel), ColorWarmth (red up, blue down as much); sRGB encoding;
 *     ColorHue (the hue turned by that many degrees); Highlights (h v^2(1-v)), ShadowProtection (s v(1-v)^2),
 *     HighlightProtection (-p v^4/4), MidtoneContrast (2m v(1-v)(v-1/2)), each value/100; Sharpening, Microdetails,
 *     Microcontrast (value/25, /50, /50 times LY minus LY box-blurred with a radius of 1/1000, 1/200, 1/40 of the
 *     long side of the whole image at the buffer's scale: the view's scaled image for the buffer of the last
 *     UpdatePosition, else the buffer); Contrast (around 0.5, 1+C/100); Black (black point B/400); Gamma (v^(1/G));
 *     ColorSaturation (1+S/100 around the luminance); the curve table slice of MaskNumber (from the table base;
 *     slice[0] == -1 is identity), then the CurveTableR/G/B slices; VignetteAmount (a = A/100, f = a ((r-m)/(1-m))^2
 *     beyond the VignetteMidpoint m = M/100, r the distance from the centre, 1 at the corners: v(1+f) darker,
 *     v+(1-v)f lighter). Mask k (m_k.MaskNumber == k, Enable, mnumber > 0) is rendered with its settings added to the
 *     base's (the sliders Brightness..ColorLightsWarmth summed, Gamma and white balances multiplied, its curves when
 *     set, else the base's; the hue tables and the vignette are the base's) and its change from the base render is
 *     added by M_k/255, so overlapping masks add up and an untouched mask changes nothing. Original: compression
 *     only. HighlightDetails, NoiseReduction*, UnsharpMask* and GaussianBlur* are ignored.
 *   UpdateBitmap(&b, bmp, stride): OY,U,V -> 24bpp bitmap through the monitor transform when set.
 *   WriteBitmap8(&b, bmp, stride) / GetTiffFrame1(b, &t): the same through the destination transform into a
 *     24bpp bitmap / 16-bit R,G,B frame.
 *   UpdateBitmapMask(&b, bmp, stride, layer): tints the bitmap toward red by half of M_layer/255.
 *   UpdateHistogram(&b, sx, sy, hist): counts the 8-bit values of OY,U,V in the sx x sy corner (256 bins).
 *   GetColor(&b, x, y, wr,wg,wb, lwr,lwg,lwb, hue, lhue, &r,&g,&b): the compressed colour of the pixel,
 *     white-balanced from wr,wg,wb toward lwr,lwg,lwb by t, sRGB-encoded, hue turned by hue + lhue t degrees.
 *     GetWhiteColor(&b, x, y, ...): the compressed linear colour averaged over 3 x 3 pixels, scaled so no
 *     channel exceeds 1. GetMaskColor(&str, x, y, ip, ...): the full-image pixel rendered with ip.
 *   SetMask(&str, buf, tbuf, x1,y1,x2,y2, ip, m1..m9, R,G,B, radius, layer, intelligent, avers): paints the
 *     segment into M_layer of the full image (full weight to 3/4 of the radius, then falling to 0); avers
 *     false erases; intelligent weighs by closeness of the pixel rendered with ip to (R,G,B). FillMask: the
 *     whole layer, or when intelligent the pixels near (R,G,B). InvertMask, CopyMask, ClearMask: as
 *     named. UpdateMask: refresh only. All of them then refresh the layer in buf (sampled as in the last
 *     UpdatePosition when it is that buffer, else as the whole image) and tbuf; m1..m9 are not needed.
 *   CreateTiffImage(&t, w, h) / DeleteTiffImage(&t): allocate w*h*3 ushorts / free.
 *   CopyTiffImage(&t, b): frame -> b, value/65535. ResizeTiffImage(&t, sw, sh, dw, dh): box filter in place.
 *   GetBRIVAVIKData / SetBRIVAVIKData(b, data, row): copy one row of PointHDR to / from data.
 *   SetMonitorProfile / SetDestinationProfile(src, n, dst, n): lcms2 transform from src (monitor: sRGB when
 *     NULL) to dst; NULL turns it off.
 *   CreateMapBuffer/US/Y(key, w, h): named shared memory of w*h ColorRGB / 3-ushort / float elements
 *     (shm_open "/HDR-Engine-<key>"); OpenMapBuffer*(key, w, h) maps the same bytes (NULL when absent);
 *     CloseMapBuffer*(p) unmaps (NULL is ignored) and the creator removes the name.
 */
#include <math.h>
#include <stdarg.h>
#include <stddef.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <ctype.h>
#include <errno.h>
#include <fcntl.h>
#include <unistd.h>
#include <pthread.h>
#include <sys/mman.h>
#include <sys/stat.h>
#include <lcms2.h>
#include <stb/stb_image.h>
#include <ImfCRgbaFile.h>

#define EXPORT __attribute__((visibility("default")))

/* ---- C# structs (StructLayout Sequential, natural alignment unless Pack is given) ---- */
typedef struct { float R, G, B; } ColorRGB;
typedef struct
{
    uint16_t Y, CY, OY, LY;
    int16_t MY, SY;
    uint16_t U, V, R, G, B;
    uint8_t M[10];
} PointHDR;
typedef struct { void *Ptr; PointHDR **Data; int HandlesCount, Width, Height, Stride; } BufferHDR;
typedef struct { ColorRGB **Data; int Width, Height, Stride; } BufferRGB;
typedef struct
{
    int Width, Height, CWidth, CHeight, Left, Top, Right, Bottom, Cores;
    BufferHDR *Buffer, *CBuffer, *TBuffer;
    float Scale;
    void *Engine;
    uint8_t HDR, T1, T2, T3;
} StructHDR;
typedef struct { volatile int Counter, ErrorCode, Abort, Registered, Version; } StatusOperation;
typedef struct { int X1, Y1, X2, Y2, X3, Y3, X4, Y4, Left, Right, Top, Bottom; } Coordinates;
#pragma pack(push, 4)
typedef struct { uint16_t *Frame; } TiffImage;
typedef struct
{
    float Brightness, LightsBrightness, Microdetails, LightsMicrodetails, Contrast, Highlights, Gamma,
        HighlightProtection, ShadowProtection, HighlightDetails, Microcontrast, Black, Sharpening, MidtoneContrast,
        ColorSaturation, ColorLightsSaturation, ColorHue, ColorLightsHue, ColorRed, ColorLightsRed, ColorGreen,
        ColorLightsGreen, ColorBlue, ColorLightsBlue, ColorWarmth, ColorLightsWarmth, WhiteBalanceR, WhiteBalanceG,
        WhiteBalanceB, LightsWhiteBalanceR, LightsWhiteBalanceG, LightsWhiteBalanceB, NoiseReductionLuminance,
        NoiseReductionChrominance, UnsharpMaskIntensity, UnsharpMaskRadius, GaussianBlurIntensity,
        GaussianBlurRadius, VignetteAmount, VignetteMidpoint;
    uint8_t Light, Color, NoiseReduction, UnsharpMask, GaussianBlur, Original, T1, T2;
    float *BrightnessTable, *MicrodetailsTable, *MicrocontrastTable, *SaturationTable, *HueTable,
        *LightsBrightnessTable, *LightsMicrodetailsTable, *LightsSaturationTable, *LightsHueTable;
    int *CurveTable, *CurveTableR, *CurveTableG, *CurveTableB;
    int MaskNumber;
    int Enable; /* C# bool, marshalled as a 4-byte BOOL */
} ImageParameters;
#pragma pack(pop)

_Static_assert(sizeof(PointHDR) == 32, "PointHDR");
_Static_assert(sizeof(void *) != 8 || sizeof(StructHDR) == 88, "StructHDR");
_Static_assert(sizeof(void *) != 8 || sizeof(ImageParameters) == 280, "ImageParameters");
_Static_assert(sizeof(void *) != 8 || sizeof(BufferHDR) == 32, "BufferHDR");
_Static_assert(sizeof(void *) != 8 || (offsetof(StructHDR, Engine) == 72 && offsetof(ImageParameters, MaskNumber) == 272), "offsets");

/* ---- status, errors ---- */
static StatusOperation Status = { 0, 0, 0, 0, 1 };
static char LastError[256];

static void fail(const char *fmt, ...)
{
    va_list a;
    va_start(a, fmt);
    vsnprintf(LastError, sizeof LastError, fmt, a);
    va_end(a);
    Status.ErrorCode = 1;
}
static void ok(void) { LastError[0] = 0; Status.ErrorCode = 0; }

EXPORT void GetStatusPointer(StatusOperation **s) { *s = &Status; }
EXPORT void InitStaticBuffer(const char *name, const uint8_t *key) { (void)name; (void)key; }
EXPORT void GetException(uint16_t *sb)
{
    int i;
    for (i = 0; i < 255 && LastError[i]; i++)
        sb[i] = (uint8_t)LastError[i];
    sb[i] = 0;
}

/* ---- encodings ---- */
static float Dec[65536], LcDec[65536], SDec[65536];

static inline float clamp01(float v) { return v < 0 ? 0 : v > 1 ? 1 : v; }
static inline float luma(float r, float g, float b) { return 0.299f * r + 0.587f * g + 0.114f * b; }
static inline float srgb_enc(float x) { return x <= 0.0031308f ? 12.92f * x : 1.055f * powf(x, 1 / 2.4f) - 0.055f; }
static inline float srgb_dec(float v) { return v <= 0.04045f ? v / 12.92f : powf((v + 0.055f) / 1.055f, 2.4f); }
static inline uint16_t enc(float x)
{
    if (!(x > 0)) return 0;
    float v = (log2f(x) + 20) * 2048 + 0.5f;
    return v < 1 ? 1 : v > 65535 ? 65535 : (uint16_t)v;
}
static inline uint16_t u16(float v) { return (uint16_t)(clamp01(v) * 65535 + 0.5f); }

__attribute__((constructor)) static void init_tables(void)
{
    Dec[0] = 0;
    for (int i = 1; i < 65536; i++) Dec[i] = exp2f(i / 2048.0f - 20);
    for (int i = 0; i < 65536; i++) LcDec[i] = powf(i / 65535.0f, 2.2f);
    for (int i = 0; i < 65536; i++) SDec[i] = srgb_dec(i / 65535.0f);
}

/* Writes the source fields of p from a linear colour and its compressed luminance. */
static void set_source(PointHDR *p, float r, float g, float b, float lc)
{
    p->R = enc(r); p->G = enc(g); p->B = enc(b);
    p->Y = enc(luma(r, g, b));
    p->LY = u16(powf(clamp01(lc), 1 / 2.2f));
}

/* ---- buffers ---- */
static BufferHDR *hdr_alloc(int w, int h)
{
    if (w < 1) w = 1;
    if (h < 1) h = 1;
    BufferHDR *b = calloc(1, sizeof *b);
    b->Ptr = calloc((size_t)w * h, sizeof(PointHDR));
    b->Data = malloc(sizeof(PointHDR *) * h);
    if (!b->Ptr || !b->Data) { free(b->Ptr); free(b->Data); free(b); return NULL; }
    for (int y = 0; y < h; y++) b->Data[y] = (PointHDR *)b->Ptr + (size_t)y * w;
    b->Width = w; b->Height = h; b->Stride = w * (int)sizeof(PointHDR);
    return b;
}
static void hdr_free(BufferHDR *b)
{
    if (b) { free(b->Ptr); free(b->Data); free(b); }
}
static void forget(const BufferHDR *b);
/* Makes *b a w x h buffer, keeping it when it already has that size. */
static void hdr_ensure(BufferHDR **b, int w, int h)
{
    if (*b && (*b)->Width == w && (*b)->Height == h) return;
    forget(*b);
    hdr_free(*b);
    *b = hdr_alloc(w, h);
}
static BufferRGB *rgb_alloc(int w, int h)
{
    if (w < 1 || h < 1) return NULL;
    BufferRGB *b = calloc(1, sizeof *b);
    b->Data = malloc(sizeof(ColorRGB *) * h + sizeof(ColorRGB) * (size_t)w * h);
    if (!b->Data) { free(b); return NULL; }
    ColorRGB *p = (ColorRGB *)(b->Data + h);
    memset(p, 0, sizeof(ColorRGB) * (size_t)w * h);
    for (int y = 0; y < h; y++) b->Data[y] = p + (size_t)y * w;
    b->Width = w; b->Height = h; b->Stride = w;
    return b;
}

EXPORT void NewBufferHDR(BufferHDR **b, int w, int h) { *b = hdr_alloc(w, h); }
EXPORT void NewBufferRGB(BufferRGB **b, int w, int h) { *b = rgb_alloc(w, h); }
EXPORT void DeleteBufferRGB(BufferRGB **b)
{
    if (b && *b) { free((*b)->Data); free(*b); *b = NULL; }
}

EXPORT void ReadBitmap8(BufferRGB **b, const uint8_t *bmp, int stride, int cores)
{
    (void)cores;
    if (!b || !*b) return;
    for (int y = 0; y < (*b)->Height; y++)
    {
        const uint8_t *s = bmp + (size_t)y * stride;
        ColorRGB *d = (*b)->Data[y];
        for (int x = 0; x < (*b)->Width; x++, s += 3)
            d[x] = (ColorRGB){ s[2] / 255.0f, s[1] / 255.0f, s[0] / 255.0f };
    }
}

/* Box filter of a w x h float RGB array by `scale` into a new BufferRGB. */
static BufferRGB *rgb_reduce(const float *px, int w, int h, int scale)
{
    if (scale < 1) scale = 1;
    int dw = w / scale, dh = h / scale;
    if (dw < 1) dw = 1;
    if (dh < 1) dh = 1;
    BufferRGB *b = rgb_alloc(dw, dh);
    if (!b) return NULL;
    for (int y = 0; y < dh; y++)
        for (int x = 0; x < dw; x++)
        {
            float s[3] = { 0, 0, 0 };
            int n = 0;
            for (int j = y * scale; j < (y + 1) * scale && j < h; j++)
                for (int i = x * scale; i < (x + 1) * scale && i < w; i++, n++)
                    for (int c = 0; c < 3; c++) s[c] += px[((size_t)j * w + i) * 3 + c];
            b->Data[y][x] = (ColorRGB){ s[0] / n, s[1] / n, s[2] / n };
        }
    return b;
}

EXPORT BufferRGB *GetExposureFromHdrFile(const char *file, int scale)
{
    int w, h, n;
    float *px = stbi_loadf(file, &w, &h, &n, 3);
    if (!px) { fail("%s: %s", file, stbi_failure_reason()); return NULL; }
    BufferRGB *b = rgb_reduce(px, w, h, scale);
    stbi_image_free(px);
    if (b) ok(); else fail("%s: out of memory", file);
    return b;
}

EXPORT BufferRGB *GetExposureFromExrFile(const char *file, int scale)
{
    ImfInputFile *in = ImfOpenInputFile(file);
    if (!in) { fail("%s: %s", file, ImfErrorMessage()); return NULL; }
    int x0, y0, x1, y1;
    ImfHeaderDataWindow(ImfInputHeader(in), &x0, &y0, &x1, &y1);
    int w = x1 - x0 + 1, h = y1 - y0 + 1;
    ImfRgba *px = malloc(sizeof(ImfRgba) * (size_t)w * h);
    float *f = malloc(sizeof(float) * 3 * (size_t)w * h);
    BufferRGB *b = NULL;
    if (px && f && ImfInputSetFrameBuffer(in, px - x0 - (ptrdiff_t)y0 * w, 1, w) && ImfInputReadPixels(in, y0, y1))
    {
        for (size_t i = 0; i < (size_t)w * h; i++)
        {
            f[i * 3] = ImfHalfToFloat(px[i].r);
            f[i * 3 + 1] = ImfHalfToFloat(px[i].g);
            f[i * 3 + 2] = ImfHalfToFloat(px[i].b);
        }
        b = rgb_reduce(f, w, h, scale);
    }
    if (b) ok(); else fail("%s: %s", file, ImfErrorMessage());
    free(px); free(f);
    ImfCloseInputFile(in);
    return b;
}

/* ---- alignment and deghosting ---- */
static inline float rgb_luma(const ColorRGB *c) { return luma(c->R, c->G, c->B); }

/* Grey bytes (sRGB-encoded luminance) of a BufferRGB; *k gets 1 where a channel is clipped (within 2 % of 0 or of
   full scale, so that the codec's and the reduction's noise on clipped colours counts too). */
static uint8_t *grey(const BufferRGB *b, uint8_t **k)
{
    uint8_t *g = malloc((size_t)b->Width * b->Height);
    *k = malloc((size_t)b->Width * b->Height);
    for (int y = 0; y < b->Height; y++)
        for (int x = 0; x < b->Width; x++)
        {
            const ColorRGB *c = &b->Data[y][x];
            g[(size_t)y * b->Width + x] = (uint8_t)(srgb_enc(clamp01(rgb_luma(c))) * 255 + 0.5f);
            (*k)[(size_t)y * b->Width + x] = c->R <= 0.02f || c->G <= 0.02f || c->B <= 0.02f || c->R >= 0.98f || c->G >= 0.98f || c->B >= 0.98f;
        }
    return g;
}

/* Share of the overlap where the median-threshold bitmaps of a and b (shifted by dx,dy) differ, leaving out
   values near the median; the share without leaving them out breaks ties. Pixels clipped (ka, kb) in either
   are left out of both. *n gets the number of pixels compared away from the medians. */
static double mtb_error(const uint8_t *a, const uint8_t *b, const uint8_t *ka, const uint8_t *kb, int w, int h,
                        int ma, int mb, int dx, int dy, long *n)
{
    long e = 0, all = 0;
    *n = 0;
    for (int y = 0; y < h; y++)
    {
        int yb = y - dy;
        if (yb < 0 || yb >= h) continue;
        for (int x = 0; x < w; x++)
        {
            int xb = x - dx;
            if (xb < 0 || xb >= w || ka[(size_t)y * w + x] || kb[(size_t)yb * w + xb]) continue;
            int va = a[(size_t)y * w + x], vb = b[(size_t)yb * w + xb];
            int d = (va > ma) != (vb > mb);
            all += d;
            if (abs(va - ma) > 4 && abs(vb - mb) > 4) { e += d; ++*n; }
        }
    }
    return (e + all * 1e-3) / ((double)(w - abs(dx)) * (h - abs(dy)));
}
/* median of g over the part that overlaps the other image shifted by (dx,dy), leaving out the pixels clipped
   (kg, ko) in either */
static int median(const uint8_t *g, const uint8_t *kg, const uint8_t *ko, int w, int h, int dx, int dy)
{
    size_t hist[256] = { 0 }, s = 0, n = 0;
    for (int y = dy > 0 ? dy : 0; y < (dy < 0 ? h + dy : h); y++)
        for (int x = dx > 0 ? dx : 0; x < (dx < 0 ? w + dx : w); x++)
            if (!kg[(size_t)y * w + x] && !ko[(size_t)(y - dy) * w + x - dx]) { hist[g[(size_t)y * w + x]]++; n++; }
    for (int v = 0; v < 256; v++) if ((s += hist[v]) * 2 >= n) return v;
    return 128;
}
/* the mean of each 2x2 block; any: whether one of the four is set */
static uint8_t *halve(const uint8_t *g, int w, int h, int any)
{
    int dw = w / 2, dh = h / 2;
    uint8_t *d = malloc((size_t)dw * dh);
    for (int y = 0; y < dh; y++)
        for (int x = 0; x < dw; x++)
        {
            const uint8_t *s = g + (size_t)y * 2 * w + x * 2;
            d[(size_t)y * dw + x] = any ? s[0] || s[1] || s[w] || s[w + 1] : (uint8_t)((s[0] + s[1] + s[w] + s[w + 1] + 2) / 4);
        }
    return d;
}

EXPORT void Align(BufferRGB *ref, BufferRGB *mov, Coordinates *c, int cores)
{
    (void)cores;
    memset(c, 0, sizeof *c);
    if (!ref || !mov || ref->Width != mov->Width || ref->Height != mov->Height) { fail("Align: sizes differ"); return; }
    int w = ref->Width, h = ref->Height, levels = 0;
    uint8_t *a[8], *b[8], *ka[8], *kb[8];
    int lw[8], lh[8];
    a[0] = grey(ref, &ka[0]);
    b[0] = grey(mov, &kb[0]);
    lw[0] = w; lh[0] = h;
    /* ±3 pixels on the top level l, ±1 below: a reach of 2^(l+2)-1 pixels, kept within 1/16 of the smaller side */
    int reach = (w < h ? w : h) / 16;
    while (levels < 7 && lw[levels] / 2 >= 16 && lh[levels] / 2 >= 16 && (4 << (levels + 1)) - 1 <= (reach > 7 ? reach : 7))
    {
        a[levels + 1] = halve(a[levels], lw[levels], lh[levels], 0);
        b[levels + 1] = halve(b[levels], lw[levels], lh[levels], 0);
        ka[levels + 1] = halve(ka[levels], lw[levels], lh[levels], 1);
        kb[levels + 1] = halve(kb[levels], lw[levels], lh[levels], 1);
        lw[levels + 1] = lw[levels] / 2; lh[levels + 1] = lh[levels] / 2;
        levels++;
    }
    int dx = 0, dy = 0;
    for (int l = levels, again = 1; l >= 0; l--)
    {
        /* thresholds over the overlap of the estimate so far; a level whose search moved it is searched again,
           one with almost nothing to compare away from the thresholds not at all */
        int ma = median(a[l], ka[l], kb[l], lw[l], lh[l], dx, dy), mb = median(b[l], kb[l], ka[l], lw[l], lh[l], -dx, -dy);
        int bx = dx, by = dy;
        long n;
        double centre = mtb_error(a[l], b[l], ka[l], kb[l], lw[l], lh[l], ma, mb, dx, dy, &n), best = centre;
        int r = n * 100 < (long)(lw[l] - abs(dx)) * (lh[l] - abs(dy)) ? 0 : l == levels ? 3 : 1;
        for (int j = -r; j <= r; j++)
            for (int i = -r; i <= r; i++)
            {
                double e = i || j ? mtb_error(a[l], b[l], ka[l], kb[l], lw[l], lh[l], ma, mb, dx + i, dy + j, &n) : centre;
                /* equal errors keep the smaller move */
                int nearer = abs(i) + abs(j) < abs(bx - dx) + abs(by - dy);
                if (e < best * (1 - 1e-12) || (nearer && e <= best * (1 + 1e-12))) { best = e; bx = dx + i; by = dy + j; }
            }
        int moved = bx != dx || by != dy;
        dx = bx; dy = by;
        if (moved && again--) { l++; continue; }
        again = 1;
        if (l > 0) { dx *= 2; dy *= 2; }
    }
    for (int l = 0; l <= levels; l++) { free(a[l]); free(b[l]); free(ka[l]); free(kb[l]); }
    /* mov's content moves by (dx,dy): new(x,y) = old(x-dx, y-dy), edges from the nearest pixel. */
    BufferRGB *old = rgb_alloc(w, h);
    for (int y = 0; y < h; y++) memcpy(old->Data[y], mov->Data[y], sizeof(ColorRGB) * w);
    for (int y = 0; y < h; y++)
        for (int x = 0; x < w; x++)
        {
            int sx = x - dx, sy = y - dy;
            sx = sx < 0 ? 0 : sx >= w ? w - 1 : sx;
            sy = sy < 0 ? 0 : sy >= h ? h - 1 : sy;
            mov->Data[y][x] = old->Data[sy][sx];
        }
    DeleteBufferRGB(&old);
    *c = (Coordinates){ dx, dy, w - 1 + dx, dy, w - 1 + dx, h - 1 + dy, dx, h - 1 + dy,
                        dx > 0 ? dx : 0, dx < 0 ? -dx : 0, dy > 0 ? dy : 0, dy < 0 ? -dy : 0 };
    ok();
}

EXPORT void Deghosting(BufferRGB *ref, BufferRGB *mov, int negation, int cores)
{
    (void)cores;
    if (!ref || !mov || ref->Width != mov->Width || ref->Height != mov->Height) { fail("Deghosting: sizes differ"); return; }
    double sa = 0, sb = 0;
    for (int y = 0; y < ref->Height; y++)
        for (int x = 0; x < ref->Width; x++)
        {
            float la = rgb_luma(&ref->Data[y][x]), lb = rgb_luma(&mov->Data[y][x]);
            if (la > 0.02f && la < 0.95f && lb > 0.02f && lb < 0.95f) { sa += la; sb += lb; }
        }
    ok();
    if (sa <= 0 || sb <= 0) return;
    float k = (float)(sb / sa), f = negation ? 1 / k : k; /* mov ~ k * ref; dst becomes f * src */
    BufferRGB *src = negation ? mov : ref, *dst = negation ? ref : mov;
    for (int y = 0; y < ref->Height; y++)
        for (int x = 0; x < ref->Width; x++)
        {
            float la = rgb_luma(&ref->Data[y][x]), lb = rgb_luma(&mov->Data[y][x]);
            if (la > 0.02f && la < 0.95f && lb > 0.02f && lb < 0.95f && fabsf(logf(lb / (la * k))) > 0.26f)
            {
                ColorRGB s = src->Data[y][x];
                dst->Data[y][x] = (ColorRGB){ fminf(s.R * f, 1), fminf(s.G * f, 1), fminf(s.B * f, 1) };
            }
        }
}

/* ---- engine state ---- */
typedef struct
{
    int inW, inH, linear, tonemap;   /* input size; inputs linear; scale and compress the range */
    int n1, n2, cap;                 /* Step1 and Step2 calls so far */
    float *ratio;                    /* relative exposure of each input (the first is 1) */
    float *prev;                     /* reduced luminance of the previous input */
    int rw, rh, rf;                  /* its size and reduction factor */
    float *acc;                      /* r, g, b, weight per pixel */
    BufferHDR *view;                 /* the buffer of the last UpdatePosition ... */
    int vW, vH, vx, vy;              /* ... with the scaled image size and its offset */
    StructHDR *next;                 /* the live states, so that a freed view buffer is forgotten */
} Engine;

static StructHDR *States;
static pthread_mutex_t StateLock = PTHREAD_MUTEX_INITIALIZER;

/* A freed buffer is no state's view any more. */
static void forget(const BufferHDR *b)
{
    pthread_mutex_lock(&StateLock);
    for (StructHDR *S = States; b && S; S = ((Engine *)S->Engine)->next)
        if (((Engine *)S->Engine)->view == b) ((Engine *)S->Engine)->view = NULL;
    pthread_mutex_unlock(&StateLock);
}
EXPORT void DeleteBufferHDR(BufferHDR **b)
{
    if (!b || !*b) return;
    forget(*b);
    hdr_free(*b);
    *b = NULL;
}

static inline int threads(int cores) { return cores < 1 ? 1 : cores > 64 ? 64 : cores; }

static StructHDR *state_new(int w, int h, int cores)
{
    StructHDR *S = calloc(1, sizeof *S);
    S->Engine = calloc(1, sizeof(Engine));
    S->Buffer = hdr_alloc(w, h);
    S->Width = S->CWidth = w; S->Height = S->CHeight = h;
    S->Cores = cores; S->Scale = 1;
    pthread_mutex_lock(&StateLock);
    ((Engine *)S->Engine)->next = States;
    States = S;
    pthread_mutex_unlock(&StateLock);
    return S;
}
static void merge_free(Engine *e)
{
    free(e->ratio); free(e->prev); free(e->acc);
    e->ratio = e->prev = e->acc = NULL;
    e->n1 = e->n2 = e->cap = 0;
}

EXPORT void NewHDR(int w, int h, int left, int right, int top, int bottom, int hdr, int raw, int single, int panorama,
                   StructHDR **str, int cores)
{
    (void)single;
    if (panorama || left < 0) left = 0;
    if (panorama || right < 0) right = 0;
    if (panorama || top < 0) top = 0;
    if (panorama || bottom < 0) bottom = 0;
    if (w - left - right < 1) left = right = 0;
    if (h - top - bottom < 1) top = bottom = 0;
    StructHDR *S = state_new(w - left - right, h - top - bottom, cores);
    Engine *e = S->Engine;
    e->inW = w; e->inH = h;
    e->linear = hdr || raw;
    e->tonemap = hdr || raw;
    S->Left = left; S->Right = right; S->Top = top; S->Bottom = bottom;
    S->HDR = hdr ? 1 : 0;
    *str = S;
    ok();
}

EXPORT void CreateHDR(BufferHDR *b, int w, int h, StructHDR **str, int cores)
{
    (void)w; (void)h;
    if (!b) { fail("CreateHDR: no buffer"); return; }
    StructHDR *S = state_new(b->Width, b->Height, cores);
    for (int y = 0; y < b->Height; y++) memcpy(S->Buffer->Data[y], b->Data[y], sizeof(PointHDR) * b->Width);
    ((Engine *)S->Engine)->inW = b->Width;
    ((Engine *)S->Engine)->inH = b->Height;
    *str = S;
    ok();
}

EXPORT void DeleteHDR(StructHDR **str)
{
    if (!str || !*str) return;
    StructHDR *S = *str;
    pthread_mutex_lock(&StateLock);
    for (StructHDR **p = &States; *p; p = &((Engine *)(*p)->Engine)->next)
        if (*p == S) { *p = ((Engine *)S->Engine)->next; break; }
    pthread_mutex_unlock(&StateLock);
    hdr_free(S->Buffer); hdr_free(S->CBuffer); hdr_free(S->TBuffer);
    merge_free(S->Engine);
    free(S->Engine);
    free(S);
    *str = NULL;
}

/* sRGB-encoded inputs are k/255 or k/65535, both exact entries of SDec */
static inline float lin(const Engine *e, float v) { return e->linear ? v : SDec[(int)(clamp01(v) * 65535 + 0.5f)]; }

EXPORT void Step1(StructHDR **str, BufferRGB **input)
{
    if (!str || !*str || !input || !*input) { fail("Step1: no input"); return; }
    StructHDR *S = *str;
    Engine *e = S->Engine;
    BufferRGB *in = *input;
    if (in->Width != e->inW || in->Height != e->inH) { fail("Step1: input is %dx%d, not %dx%d", in->Width, in->Height, e->inW, e->inH); return; }
    int W = S->Width, H = S->Height, f = (W > H ? W : H) / 256 + 1, rw = W / f, rh = H / f;
    if (rw < 1) rw = 1;
    if (rh < 1) rh = 1;
    float *cur = calloc((size_t)rw * rh, sizeof(float));
    for (int y = 0; y < rh * f && y < H; y++)
        for (int x = 0; x < rw * f && x < W; x++)
        {
            ColorRGB c = in->Data[y + S->Top][x + S->Left];
            cur[(y / f) * rw + x / f] += luma(lin(e, c.R), lin(e, c.G), lin(e, c.B)) / (f * f);
        }
    if (e->n1 == e->cap)
    {
        e->cap = e->cap ? e->cap * 2 : 8;
        e->ratio = realloc(e->ratio, sizeof(float) * e->cap);
    }
    float r = 1;
    if (e->n1 > 0)
    {
        double sc = 0, sp = 0, tc = 0, tp = 0;
        size_t n = 0;
        for (size_t i = 0; i < (size_t)rw * rh; i++)
        {
            tc += cur[i]; tp += e->prev[i];
            if (cur[i] > 0.005f && cur[i] < 0.85f && e->prev[i] > 0.005f && e->prev[i] < 0.85f)
            {
                sc += cur[i]; sp += e->prev[i]; n++;
            }
        }
        if (n * 100 >= (size_t)rw * rh && sp > 0 && sc > 0) r = (float)(sc / sp);
        else if (tp > 0 && tc > 0) r = (float)(tc / tp);
        r *= e->ratio[e->n1 - 1];
    }
    e->ratio[e->n1++] = r;
    free(e->prev);
    e->prev = cur;
    e->rw = rw; e->rh = rh; e->rf = f;
    Status.Counter++;
    ok();
}

EXPORT void Step2(StructHDR **str, BufferRGB **input)
{
    if (!str || !*str || !input || !*input) { fail("Step2: no input"); return; }
    StructHDR *S = *str;
    Engine *e = S->Engine;
    BufferRGB *in = *input;
    if (Status.Abort) return;
    if (e->n2 >= e->n1) { fail("Step2: called more often than Step1"); return; }
    if (in->Width != e->inW || in->Height != e->inH) { fail("Step2: input is %dx%d, not %dx%d", in->Width, in->Height, e->inW, e->inH); return; }
    int W = S->Width, H = S->Height, single = e->n1 == 1;
    float s = e->ratio[e->n2], smin = s, smax = s;
    for (int i = 0; i < e->n1; i++)
    {
        if (e->ratio[i] < smin) smin = e->ratio[i];
        if (e->ratio[i] > smax) smax = e->ratio[i];
    }
    if (!e->acc) e->acc = calloc((size_t)W * H * 4, sizeof(float));
    if (!e->acc) { fail("Step2: out of memory"); return; }
#pragma omp parallel for num_threads(threads(S->Cores))
    for (int y = 0; y < H; y++)
        for (int x = 0; x < W; x++)
        {
            ColorRGB c = in->Data[y + S->Top][x + S->Left];
            float w = 1, *a = e->acc + ((size_t)y * W + x) * 4;
            if (!single)
            {
                float m = fmaxf(c.R, fmaxf(c.G, c.B));
                float v = e->linear ? srgb_enc(clamp01(m)) : clamp01(m), t = 2 * v - 1, t2 = t * t;
                float eps = 1e-4f * (v > 0.5f ? smin / s : s / smax);
                w = 1 - t2 * t2 * t2;
                if (w < eps) w = eps;
            }
            a[0] += w * lin(e, c.R) / s;
            a[1] += w * lin(e, c.G) / s;
            a[2] += w * lin(e, c.B) / s;
            a[3] += w;
        }
    e->n2++;
    Status.Counter++;
    ok();
}

EXPORT void Step3(StructHDR **str)
{
    if (!str || !*str) return;
    StructHDR *S = *str;
    Engine *e = S->Engine;
    if (!e->acc) { fail("Step3: no input was merged"); return; }
    size_t n = (size_t)S->Width * S->Height;
    float *a = e->acc, scale = 1, white = 1;
    double logsum = 0;
    size_t logn = 0;
    for (size_t i = 0; i < n; i++)
    {
        float *p = a + i * 4, w = p[3] > 0 ? p[3] : 1;
        p[0] /= w; p[1] /= w; p[2] /= w;
        p[3] = luma(p[0], p[1], p[2]);
        if (p[3] > 0) { logsum += log(p[3]); logn++; }
        if (p[3] > white) white = p[3];
    }
    int tonemap = e->tonemap || e->n1 > 1;
    if (tonemap && logn)
    {
        /* key 0.18; the white point is the 99.5th percentile of the scaled luminance */
        scale = 0.18f / (float)exp(logsum / logn);
        size_t *hist = calloc(65536, sizeof(size_t)), sum = 0, k = 0;
        for (size_t i = 0; i < n; i++) hist[enc(a[i * 4 + 3] * scale)]++;
        while (k < 65535 && (sum += hist[k]) < n - n / 200) k++;
        white = Dec[k] > 1 ? Dec[k] : 1;
        free(hist);
    }
#pragma omp parallel for num_threads(threads(S->Cores))
    for (size_t i = 0; i < n; i++)
    {
        float *p = a + i * 4, L = p[3] * scale, lc = L * (1 + L / (white * white)) / (1 + L);
        PointHDR *q = (PointHDR *)S->Buffer->Ptr + i;
        memset(q, 0, sizeof *q);
        set_source(q, p[0] * scale, p[1] * scale, p[2] * scale, lc);
        float k = L > 0 ? fminf(lc, 1) / L : 0;
        q->OY = u16(srgb_enc(clamp01(p[0] * scale * k)));
        q->U = u16(srgb_enc(clamp01(p[1] * scale * k)));
        q->V = u16(srgb_enc(clamp01(p[2] * scale * k)));
    }
    S->HDR = tonemap ? 1 : 0;
    merge_free(e);
    Status.Counter++;
    ok();
}

EXPORT void RotateHDR(StructHDR **str, int code, int cores)
{
    (void)cores;
    if (!str || !*str || !(*str)->Buffer || code < 2 || code > 8) return;
    StructHDR *S = *str;
    int W = S->Width, H = S->Height, nw = code >= 5 ? H : W, nh = code >= 5 ? W : H;
    BufferHDR *n = hdr_alloc(nw, nh);
    if (!n) { fail("RotateHDR: out of memory"); return; }
    for (int y = 0; y < nh; y++)
        for (int x = 0; x < nw; x++)
        {
            int sx = x, sy = y;
            switch (code)
            {
            case 2: sx = W - 1 - x; break;
            case 3: sx = W - 1 - x; sy = H - 1 - y; break;
            case 4: sy = H - 1 - y; break;
            case 5: sx = y; sy = x; break;
            case 6: sx = y; sy = H - 1 - x; break;
            case 7: sx = W - 1 - y; sy = H - 1 - x; break;
            case 8: sx = W - 1 - y; sy = x; break;
            }
            n->Data[y][x] = S->Buffer->Data[sy][sx];
        }
    hdr_free(S->Buffer); hdr_free(S->CBuffer); hdr_free(S->TBuffer);
    S->Buffer = n; S->CBuffer = S->TBuffer = NULL;
    S->Width = S->CWidth = nw; S->Height = S->CHeight = nh;
    ((Engine *)S->Engine)->view = NULL;
    ok();
}

/* ---- resampling ---- */
/* Fills d with the pixels (ox + i, oy + j) of the image s (sw x sh) seen at tw x th, box-filtered.
   mm = 0: every field; otherwise only the mask layers whose bit (1 << k) is set. */
static void resample(const BufferHDR *s, int sw, int sh, BufferHDR *d, int tw, int th, int ox, int oy, unsigned mm, int cores)
{
#pragma omp parallel for num_threads(threads(cores))
    for (int j = 0; j < d->Height; j++)
    {
        int y0 = (int)((long long)(oy + j) * sh / th), y1 = (int)((long long)(oy + j + 1) * sh / th);
        if (y0 > sh - 1) y0 = sh - 1;
        if (y1 <= y0) y1 = y0 + 1;
        if (y1 > sh) y1 = sh;
        for (int i = 0; i < d->Width; i++)
        {
            int x0 = (int)((long long)(ox + i) * sw / tw), x1 = (int)((long long)(ox + i + 1) * sw / tw);
            if (x0 > sw - 1) x0 = sw - 1;
            if (x1 <= x0) x1 = x0 + 1;
            if (x1 > sw) x1 = sw;
            PointHDR *q = &d->Data[j][i];
            int n = (x1 - x0) * (y1 - y0);
            if (n == 1)
            {
                const PointHDR *p = &s->Data[y0][x0];
                if (!mm) *q = *p;
                else for (int k = 0; k < 10; k++) if (mm >> k & 1) q->M[k] = p->M[k];
                continue;
            }
            float r = 0, g = 0, b = 0, lc = 0;
            unsigned o[3] = { 0, 0, 0 }, m[10] = { 0 };
            for (int y = y0; y < y1; y++)
                for (int x = x0; x < x1; x++)
                {
                    const PointHDR *p = &s->Data[y][x];
                    for (int k = 0; k < 10; k++) m[k] += p->M[k];
                    if (mm) continue;
                    r += Dec[p->R]; g += Dec[p->G]; b += Dec[p->B]; lc += LcDec[p->LY];
                    o[0] += p->OY; o[1] += p->U; o[2] += p->V;
                }
            for (int k = 0; k < 10; k++) if (!mm || mm >> k & 1) q->M[k] = (uint8_t)((m[k] + n / 2) / n);
            if (mm) continue;
            set_source(q, r / n, g / n, b / n, lc / n);
            q->OY = (uint16_t)(o[0] / n); q->U = (uint16_t)(o[1] / n); q->V = (uint16_t)(o[2] / n);
        }
    }
}

EXPORT void UpdatePosition(StructHDR **str, int posX, int posY, int sizeX, int sizeY, float scale, BufferHDR **buffer,
                           int *px, int *py, int *sx, int *sy, int resize, int rescale, int cores)
{
    (void)resize; (void)rescale;
    if (!str || !*str || !(*str)->Buffer || !buffer) return;
    StructHDR *S = *str;
    Engine *e = S->Engine;
    if (!(scale > 0) || scale > 1) scale = 1;
    int SW = (int)(S->Width * scale + 0.5f), SH = (int)(S->Height * scale + 0.5f);
    if (SW < 1) SW = 1;
    if (SH < 1) SH = 1;
    int w = sizeX < SW ? sizeX : SW, h = sizeY < SH ? sizeY : SH;
    if (w < 1) w = 1;
    if (h < 1) h = 1;
    int x = posX < 0 ? 0 : posX > SW - w ? SW - w : posX, y = posY < 0 ? 0 : posY > SH - h ? SH - h : posY;
    hdr_ensure(buffer, w, h);
    if (!*buffer) { fail("UpdatePosition: out of memory"); return; }
    resample(S->Buffer, S->Width, S->Height, *buffer, SW, SH, x, y, 0, cores);
    *px = x; *py = y; *sx = w; *sy = h;
    S->Scale = scale;
    e->view = *buffer; e->vW = SW; e->vH = SH; e->vx = x; e->vy = y;
}

EXPORT void CreateThumbnail(BufferHDR **src, int sw, int sh, BufferHDR **dst, int dw, int dh, int cores)
{
    if (!src || !*src || !dst || *dst == *src) return;
    if (sw < 1 || sw > (*src)->Width) sw = (*src)->Width;
    if (sh < 1 || sh > (*src)->Height) sh = (*src)->Height;
    hdr_ensure(dst, dw < 1 ? 1 : dw, dh < 1 ? 1 : dh);
    if (*dst) resample(*src, sw, sh, *dst, (*dst)->Width, (*dst)->Height, 0, 0, 0, cores);
}

/* ---- rendering ---- */
typedef struct { ImageParameters p; float wb[3], lwb[3], invgamma; const int *curve, *rgb[3]; } Look;

static void wb_norm(float r, float g, float b, float wb[3])
{
    float m = fmaxf(r, fmaxf(g, b));
    wb[0] = wb[1] = wb[2] = 1;
    if (m > 0)
    {
        wb[0] = fmaxf(r, 0) / m; wb[1] = fmaxf(g, 0) / m; wb[2] = fmaxf(b, 0) / m;
        float y = luma(wb[0], wb[1], wb[2]);
        if (y > 0) for (int i = 0; i < 3; i++) wb[i] /= y;
    }
}
/* the slice of MaskNumber in a curve table, NULL when the table has none (slice[0] == -1 is identity) */
static const int *slice(const int *table, int mask)
{
    return table && mask >= 0 && mask <= 9 && table[mask * 65536] != -1 ? table + mask * 65536 : NULL;
}
static void look(Look *l, const ImageParameters *p)
{
    l->p = *p;
    wb_norm(p->WhiteBalanceR, p->WhiteBalanceG, p->WhiteBalanceB, l->wb);
    wb_norm(p->LightsWhiteBalanceR, p->LightsWhiteBalanceG, p->LightsWhiteBalanceB, l->lwb);
    l->invgamma = p->Gamma > 0.01f ? 1 / p->Gamma : 1;
    l->curve = slice(p->CurveTable, p->MaskNumber);
    l->rgb[0] = slice(p->CurveTableR, p->MaskNumber);
    l->rgb[1] = slice(p->CurveTableG, p->MaskNumber);
    l->rgb[2] = slice(p->CurveTableB, p->MaskNumber);
}
/* the pixel's colour after the stored tone compression (linear) */
static inline void compressed(const PointHDR *p, float c[3])
{
    float r = Dec[p->R], g = Dec[p->G], b = Dec[p->B], L = luma(r, g, b), k = L > 0 ? LcDec[p->LY] / L : 0;
    c[0] = r * k; c[1] = g * k; c[2] = b * k;
}
/* turns the hue of v by deg degrees: a rotation about the grey axis */
static void turn(float v[3], float deg)
{
    if (deg == 0) return;
    float a = deg * (float)M_PI / 180, cs = cosf(a), k = (1 - cs) / 3, s = sqrtf(1 / 3.0f) * sinf(a), c[3] = { v[0], v[1], v[2] };
    v[0] = (cs + k) * c[0] + (k - s) * c[1] + (k + s) * c[2];
    v[1] = (k + s) * c[0] + (cs + k) * c[1] + (k - s) * c[2];
    v[2] = (k - s) * c[0] + (k + s) * c[1] + (cs + k) * c[2];
}
/* v through a curve slice */
static inline float through(const int *curve, float v)
{
    if (!curve) return v;
    int c = curve[(int)(v * 65535 + 0.5f)];
    return (c < 0 ? 0 : c > 65535 ? 65535 : c) / 65535.0f;
}
/* The rendered colour of a pixel. at: its luminance minus the luminance blurred at the Sharpening, Microdetails and
   Microcontrast radii, and its distance from the image centre (1 at the corners); NULL: none of them. */
static void render(const Look *l, const PointHDR *p, const float *at, float o[3])
{
    const ImageParameters *q = &l->p;
    float c[3];
    compressed(p, c);
    if (q->Original)
    {
        for (int i = 0; i < 3; i++) o[i] = srgb_enc(clamp01(c[i]));
        return;
    }
    /* t weighs the Lights values; a hue table gives its value at the pixel's hue bin, times its saturation */
    float t = p->LY / 65535.0f, mx = fmaxf(c[0], fmaxf(c[1], c[2])), d = mx - fminf(c[0], fminf(c[1], c[2]));
    float h = d <= 0 ? 0 : mx == c[0] ? (c[1] - c[2]) / d : mx == c[1] ? 2 + (c[2] - c[0]) / d : 4 + (c[0] - c[1]) / d;
    int bin = (int)(h * 60 + 360) % 360;
    float s = mx > 0 ? d / mx : 0;
#define HUE(table) ((table) ? (table)[bin] * s : 0)
#define TWIN(v, table, lv, ltable) ((v) + HUE(table) + ((lv) + HUE(ltable)) * t)
    float expo = exp2f(TWIN(q->Brightness, q->BrightnessTable, q->LightsBrightness, q->LightsBrightnessTable) / 50);
    float warm = q->ColorWarmth + q->ColorLightsWarmth * t;
    float g[3] = { q->ColorRed + q->ColorLightsRed * t + warm, q->ColorGreen + q->ColorLightsGreen * t,
                   q->ColorBlue + q->ColorLightsBlue * t - warm };
    for (int i = 0; i < 3; i++)
        o[i] = srgb_enc(clamp01(c[i] * (l->wb[i] + (l->lwb[i] - l->wb[i]) * t) * exp2f(g[i] / 100) * expo));
    turn(o, TWIN(q->ColorHue, q->HueTable, q->ColorLightsHue, q->LightsHueTable));
    float hi = q->Highlights / 100, sh = q->ShadowProtection / 100, hp = q->HighlightProtection / 100;
    float mid = q->MidtoneContrast / 100, detail = 0;
    if (at)
        detail = (2 * q->Sharpening * at[0] + (q->Microcontrast + HUE(q->MicrocontrastTable)) * at[2]
                  + TWIN(q->Microdetails, q->MicrodetailsTable, q->LightsMicrodetails, q->LightsMicrodetailsTable) * at[1]) / 50;
    float contrast = fmaxf(0, 1 + q->Contrast / 100), black = fminf(fmaxf(q->Black / 400, 0), 0.9f);
    for (int i = 0; i < 3; i++)
    {
        float v = o[i], u = 1 - v;
        v += hi * v * v * u + sh * v * u * u + 2 * mid * v * u * (v - 0.5f) - hp * v * v * v * v / 4 + detail;
        v = (0.5f + (v - 0.5f) * contrast - black) / (1 - black);
        v = clamp01(v);
        o[i] = l->invgamma != 1 ? powf(v, l->invgamma) : v;
    }
    float y = luma(o[0], o[1], o[2]);
    float sat = fmaxf(0, 1 + TWIN(q->ColorSaturation, q->SaturationTable, q->ColorLightsSaturation, q->LightsSaturationTable) / 100);
    /* the vignette: from the midpoint to the corners, squared */
    float a = q->VignetteAmount / 100, m = q->VignetteMidpoint / 100, f = at && at[3] > m ? (at[3] - m) / (1 - m) : 0;
    f *= f * a;
#undef TWIN
#undef HUE
    for (int i = 0; i < 3; i++)
    {
        o[i] = through(l->rgb[i], through(l->curve, clamp01(y + (o[i] - y) * sat)));
        o[i] = f < 0 ? o[i] * (1 + f) : o[i] + (1 - o[i]) * f;
    }
}

/* A mask's settings on top of the base image's: the sliders from Brightness to ColorLightsWarmth summed (Gamma
   multiplied), the white balances multiplied; the hue tables and the vignette stay the base's. */
static ImageParameters over(const ImageParameters *base, const ImageParameters *m)
{
    ImageParameters c = *base;
    for (size_t i = 0; i <= offsetof(ImageParameters, ColorLightsWarmth) / sizeof(float); i++)
        (&c.Brightness)[i] += (&m->Brightness)[i];
    c.Gamma = m->Gamma > 0.01f ? (base->Gamma > 0.01f ? base->Gamma : 1) * m->Gamma : base->Gamma;
    for (int i = 0; i < 6; i++) (&c.WhiteBalanceR)[i] *= (&m->WhiteBalanceR)[i];
    c.MaskNumber = m->MaskNumber;
    return c;
}

/* The whole image b shows, f = x, y, width, height: the scaled image of the view it is, else b itself. */
static void frame(const BufferHDR *b, int f[4])
{
    f[0] = f[1] = 0; f[2] = b->Width; f[3] = b->Height;
    pthread_mutex_lock(&StateLock);
    for (StructHDR *S = States; S; S = ((Engine *)S->Engine)->next)
    {
        Engine *e = S->Engine;
        if (e->view == b && e->vx + b->Width <= e->vW && e->vy + b->Height <= e->vH)
        {
            f[0] = e->vx; f[1] = e->vy; f[2] = e->vW; f[3] = e->vH;
        }
    }
    pthread_mutex_unlock(&StateLock);
}
/* d = L minus L's box blur of radius r (separable, edges clamped) over the w x h plane */
static void unblurred(const float *L, float *d, int w, int h, int r, int cores)
{
    float *b = malloc(sizeof(float) * (size_t)w * h);
#pragma omp parallel for num_threads(threads(cores))
    for (int y = 0; y < h; y++)
    {
        const float *s = L + (size_t)y * w;
        double sum = 0;
        for (int i = -r; i <= r; i++) sum += s[i < 0 ? 0 : i >= w ? w - 1 : i];
        for (int x = 0; x < w; x++)
        {
            b[(size_t)y * w + x] = (float)(sum / (2 * r + 1));
            sum += s[x + r + 1 < w ? x + r + 1 : w - 1] - s[x - r > 0 ? x - r : 0];
        }
    }
#pragma omp parallel for num_threads(threads(cores))
    for (int x = 0; x < w; x++)
    {
        double sum = 0;
        for (int j = -r; j <= r; j++) sum += b[(size_t)(j < 0 ? 0 : j >= h ? h - 1 : j) * w + x];
        for (int y = 0; y < h; y++)
        {
            d[(size_t)y * w + x] = L[(size_t)y * w + x] - (float)(sum / (2 * r + 1));
            sum += b[(size_t)(y + r + 1 < h ? y + r + 1 : h - 1) * w + x] - b[(size_t)(y - r > 0 ? y - r : 0) * w + x];
        }
    }
    free(b);
}

EXPORT void UpdateParameters(BufferHDR **buffer, ImageParameters p, ImageParameters m1, ImageParameters m2,
                             ImageParameters m3, ImageParameters m4, ImageParameters m5, ImageParameters m6,
                             ImageParameters m7, ImageParameters m8, ImageParameters m9, int mnumber, int cores)
{
    if (!buffer || !*buffer) return;
    const ImageParameters *m[9] = { &m1, &m2, &m3, &m4, &m5, &m6, &m7, &m8, &m9 };
    Look base, lk[9];
    int n = 0, layer[9];
    look(&base, &p);
    for (int k = 0; k < 9 && mnumber > 0 && !p.Original; k++)
        if (m[k]->MaskNumber == k + 1 && m[k]->Enable)
        {
            ImageParameters c = over(&p, m[k]);
            look(&lk[n], &c);
            if (!lk[n].curve) lk[n].curve = base.curve;
            for (int i = 0; i < 3; i++) if (!lk[n].rgb[i]) lk[n].rgb[i] = base.rgb[i];
            layer[n++] = k + 1;
        }
    BufferHDR *b = *buffer;
    /* the radii are shares of the long side of the whole image at the buffer's scale: 1/1000 (Sharpening),
       1/200 (Microdetails), 1/40 (Microcontrast) */
    int w = b->Width, h = b->Height, f[4], side;
    size_t np = (size_t)w * h;
    frame(b, f);
    side = f[2] > f[3] ? f[2] : f[3];
    float *D = p.Original ? NULL : malloc(sizeof(float) * np * 4);
    if (D)
    {
        for (size_t i = 0; i < np; i++) D[np * 3 + i] = ((PointHDR *)b->Ptr)[i].LY / 65535.0f;
        for (int k = 0, div[3] = { 1000, 200, 40 }; k < 3; k++)
            unblurred(D + np * 3, D + np * k, w, h, side / div[k] > 1 ? side / div[k] : 1, cores);
    }
#pragma omp parallel for num_threads(threads(cores))
    for (int y = 0; y < h; y++)
        for (int x = 0; x < w; x++)
        {
            PointHDR *q = &b->Data[y][x];
            size_t i = (size_t)y * w + x;
            float dx = (f[0] + x + 0.5f) * 2 / f[2] - 1, dy = (f[1] + y + 0.5f) * 2 / f[3] - 1;
            float at[4] = { D ? D[i] : 0, D ? D[np + i] : 0, D ? D[np * 2 + i] : 0, sqrtf((dx * dx + dy * dy) / 2) };
            float o[3], s[3], t[3];
            render(&base, q, at, o);
            memcpy(s, o, sizeof s);
            /* each mask adds its change from the base render, weighted by its layer */
            for (int j = 0; j < n; j++)
                if (q->M[layer[j]])
                {
                    float wt = q->M[layer[j]] / 255.0f;
                    render(&lk[j], q, at, t);
                    for (int c = 0; c < 3; c++) o[c] += (t[c] - s[c]) * wt;
                }
            q->OY = u16(o[0]); q->U = u16(o[1]); q->V = u16(o[2]);
        }
    free(D);
}

/* ---- output, colour management ---- */
static pthread_mutex_t IccLock = PTHREAD_MUTEX_INITIALIZER;
static cmsHTRANSFORM Monitor, Dest8, Dest16;

static void icc_log(cmsContext c, cmsUInt32Number code, const char *text) { (void)c; (void)code; fail("lcms2: %s", text); }
__attribute__((constructor)) static void init_icc(void) { cmsSetLogErrorHandler(icc_log); }

static inline void out16(const BufferHDR *b, int y, uint16_t *row)
{
    for (int x = 0; x < b->Width; x++)
    {
        const PointHDR *p = &b->Data[y][x];
        row[x * 3] = p->OY; row[x * 3 + 1] = p->U; row[x * 3 + 2] = p->V;
    }
}
static void write8(const BufferHDR *b, uint8_t *bmp, int stride, cmsHTRANSFORM xf)
{
    uint16_t *row = malloc(sizeof(uint16_t) * 3 * b->Width);
    for (int y = 0; y < b->Height; y++)
    {
        uint8_t *d = bmp + (size_t)y * stride;
        out16(b, y, row);
        if (xf) cmsDoTransform(xf, row, d, b->Width);
        else
            for (int x = 0; x < b->Width; x++)
                for (int i = 0; i < 3; i++) d[x * 3 + 2 - i] = (uint8_t)((row[x * 3 + i] * 255u + 32767) / 65535);
    }
    free(row);
}
EXPORT void UpdateBitmap(BufferHDR **b, uint8_t *bmp, int stride, int cores)
{
    (void)cores;
    if (!b || !*b) return;
    pthread_mutex_lock(&IccLock);
    write8(*b, bmp, stride, Monitor);
    pthread_mutex_unlock(&IccLock);
}
EXPORT void WriteBitmap8(BufferHDR **b, uint8_t *bmp, int stride, int cores)
{
    (void)cores;
    if (!b || !*b) return;
    pthread_mutex_lock(&IccLock);
    write8(*b, bmp, stride, Dest8);
    pthread_mutex_unlock(&IccLock);
}
EXPORT void GetTiffFrame1(BufferHDR *b, TiffImage *t)
{
    if (!b || !t || !t->Frame) return;
    pthread_mutex_lock(&IccLock);
    for (int y = 0; y < b->Height; y++)
    {
        uint16_t *d = t->Frame + (size_t)y * b->Width * 3;
        out16(b, y, d);
        if (Dest16) cmsDoTransform(Dest16, d, d, b->Width);
    }
    pthread_mutex_unlock(&IccLock);
}

EXPORT void UpdateBitmapMask(BufferHDR **b, uint8_t *bmp, int stride, int layer, int cores)
{
    (void)cores;
    if (!b || !*b || layer < 1 || layer > 9) return;
    for (int y = 0; y < (*b)->Height; y++)
        for (int x = 0; x < (*b)->Width; x++)
        {
            int w = (*b)->Data[y][x].M[layer];
            if (!w) continue;
            uint8_t *d = bmp + (size_t)y * stride + x * 3;
            float f = w / 510.0f;
            d[0] = (uint8_t)(d[0] * (1 - f)); d[1] = (uint8_t)(d[1] * (1 - f)); d[2] = (uint8_t)(d[2] + (255 - d[2]) * f);
        }
}

/* Replaces the transform(s): src -> dst; src NULL = sRGB when srgb is set, else off; dst NULL = off. */
static void set_profile(cmsHTRANSFORM *x8, cmsHTRANSFORM *x16, cmsUInt32Number fmt8, const uint8_t *src, int sn,
                        const uint8_t *dst, int dn, int srgb)
{
    pthread_mutex_lock(&IccLock);
    if (*x8) cmsDeleteTransform(*x8);
    if (x16 && *x16) cmsDeleteTransform(*x16);
    *x8 = NULL;
    if (x16) *x16 = NULL;
    ok();
    if (dst && dn > 0 && ((src && sn > 0) || srgb))
    {
        cmsHPROFILE ps = src && sn > 0 ? cmsOpenProfileFromMem(src, sn) : cmsCreate_sRGBProfile();
        cmsHPROFILE pd = cmsOpenProfileFromMem(dst, dn);
        if (ps && pd)
        {
            *x8 = cmsCreateTransform(ps, TYPE_RGB_16, pd, fmt8, INTENT_PERCEPTUAL, 0);
            if (x16) *x16 = cmsCreateTransform(ps, TYPE_RGB_16, pd, TYPE_RGB_16, INTENT_PERCEPTUAL, 0);
        }
        if (!*x8 && !LastError[0]) fail("lcms2: the profile could not be used");
        if (ps) cmsCloseProfile(ps);
        if (pd) cmsCloseProfile(pd);
    }
    pthread_mutex_unlock(&IccLock);
}
EXPORT void SetMonitorProfile(const uint8_t *src, int sn, const uint8_t *dst, int dn)
{
    set_profile(&Monitor, NULL, TYPE_BGR_8, src, sn, dst, dn, 1);
}
EXPORT void SetDestinationProfile(const uint8_t *src, int sn, const uint8_t *dst, int dn)
{
    set_profile(&Dest8, &Dest16, TYPE_BGR_8, src, sn, dst, dn, 0);
}

EXPORT void UpdateHistogram(BufferHDR **b, int sx, int sy, ColorRGB *hist, int cores)
{
    (void)cores;
    memset(hist, 0, sizeof(ColorRGB) * 256);
    if (!b || !*b) return;
    if (sx > (*b)->Width) sx = (*b)->Width;
    if (sy > (*b)->Height) sy = (*b)->Height;
    for (int y = 0; y < sy; y++)
        for (int x = 0; x < sx; x++)
        {
            const PointHDR *p = &(*b)->Data[y][x];
            hist[(p->OY * 255u + 32767) / 65535].R++;
            hist[(p->U * 255u + 32767) / 65535].G++;
            hist[(p->V * 255u + 32767) / 65535].B++;
        }
}

/* ---- colour readouts ---- */
static inline int inside(BufferHDR **b, int x, int y) { return b && *b && x >= 0 && y >= 0 && x < (*b)->Width && y < (*b)->Height; }

EXPORT void GetColor(BufferHDR **b, int x, int y, float wr, float wg, float wb, float lwr, float lwg, float lwb,
                     float hue, float lhue, float *r, float *g, float *bl)
{
    *r = *g = *bl = 0;
    if (!inside(b, x, y)) return;
    const PointHDR *p = &(*b)->Data[y][x];
    float c[3], w[3], lw[3], t = p->LY / 65535.0f;
    compressed(p, c);
    wb_norm(wr, wg, wb, w);
    wb_norm(lwr, lwg, lwb, lw);
    for (int i = 0; i < 3; i++) c[i] = srgb_enc(clamp01(c[i] * (w[i] + (lw[i] - w[i]) * t)));
    turn(c, hue + lhue * t);
    *r = clamp01(c[0]); *g = clamp01(c[1]); *bl = clamp01(c[2]);
}

EXPORT void GetWhiteColor(BufferHDR **b, int x, int y, float *r, float *g, float *bl)
{
    *r = *g = *bl = 0;
    if (!inside(b, x, y)) return;
    float s[3] = { 0, 0, 0 }, c[3];
    int n = 0;
    for (int j = y - 1; j <= y + 1; j++)
        for (int i = x - 1; i <= x + 1; i++)
            if (inside(b, i, j))
            {
                compressed(&(*b)->Data[j][i], c);
                s[0] += c[0]; s[1] += c[1]; s[2] += c[2]; n++;
            }
    float m = fmaxf(s[0], fmaxf(s[1], s[2])) / n, d = m > 1 ? m * n : n;
    *r = s[0] / d; *g = s[1] / d; *bl = s[2] / d;
}

EXPORT void GetMaskColor(StructHDR **str, int x, int y, ImageParameters ip, float *r, float *g, float *b)
{
    *r = *g = *b = 0;
    if (!str || !*str || !(*str)->Buffer) return;
    StructHDR *S = *str;
    x = x < 0 ? 0 : x >= S->Width ? S->Width - 1 : x;
    y = y < 0 ? 0 : y >= S->Height ? S->Height - 1 : y;
    Look l;
    float o[3];
    look(&l, &ip);
    render(&l, &S->Buffer->Data[y][x], NULL, o);
    *r = o[0]; *g = o[1]; *b = o[2];
}

/* ---- masks ---- */
static StructHDR *mask_state(StructHDR **str, int layer)
{
    return str && *str && (*str)->Buffer && layer >= 1 && layer <= 9 ? *str : NULL;
}
/* Resamples the mask layers in mm from the full image into b (the view of the last UpdatePosition, or else
   the whole image at b's size). */
static void refresh(StructHDR *S, BufferHDR *b, unsigned mm)
{
    Engine *e = S->Engine;
    if (!b || b == S->Buffer) return;
    if (b == e->view && e->vx + b->Width <= e->vW && e->vy + b->Height <= e->vH)
        resample(S->Buffer, S->Width, S->Height, b, e->vW, e->vH, e->vx, e->vy, mm, S->Cores);
    else
        resample(S->Buffer, S->Width, S->Height, b, b->Width, b->Height, 0, 0, mm, S->Cores);
}
/* 1 near the reference colour, falling to 0 at a distance of 0.25 */
static inline float near(const Look *l, const PointHDR *p, const float ref[3])
{
    float o[3];
    render(l, p, NULL, o);
    float d = sqrtf((o[0] - ref[0]) * (o[0] - ref[0]) + (o[1] - ref[1]) * (o[1] - ref[1]) + (o[2] - ref[2]) * (o[2] - ref[2]));
    return clamp01((0.25f - d) / 0.15f);
}
static inline void paint(uint8_t *m, float f, int avers)
{
    int v = (int)(clamp01(f) * 255 + 0.5f);
    if (avers) { if (v > *m) *m = (uint8_t)v; }
    else if (255 - v < *m) *m = (uint8_t)(255 - v);
}

EXPORT void SetMask(StructHDR **str, BufferHDR *buffer, BufferHDR *tbuffer, int x1, int y1, int x2, int y2,
                    ImageParameters ip, ImageParameters m1, ImageParameters m2, ImageParameters m3, ImageParameters m4,
                    ImageParameters m5, ImageParameters m6, ImageParameters m7, ImageParameters m8, ImageParameters m9,
                    float R, float G, float B, int radius, int layer, int intelligent, int avers)
{
    (void)m1; (void)m2; (void)m3; (void)m4; (void)m5; (void)m6; (void)m7; (void)m8; (void)m9;
    StructHDR *S = mask_state(str, layer);
    if (!S) return;
    if (radius < 1) radius = 1;
    Look l;
    look(&l, &ip);
    float ref[3] = { R, G, B }, dx = (float)(x2 - x1), dy = (float)(y2 - y1), len2 = dx * dx + dy * dy;
    int xa = (x1 < x2 ? x1 : x2) - radius, xb = (x1 > x2 ? x1 : x2) + radius;
    int ya = (y1 < y2 ? y1 : y2) - radius, yb = (y1 > y2 ? y1 : y2) + radius;
    if (xa < 0) xa = 0;
    if (ya < 0) ya = 0;
    if (xb > S->Width - 1) xb = S->Width - 1;
    if (yb > S->Height - 1) yb = S->Height - 1;
#pragma omp parallel for num_threads(threads(S->Cores))
    for (int y = ya; y <= yb; y++)
        for (int x = xa; x <= xb; x++)
        {
            float t = len2 > 0 ? ((x - x1) * dx + (y - y1) * dy) / len2 : 0;
            t = clamp01(t);
            float ex = x - (x1 + t * dx), ey = y - (y1 + t * dy), d = sqrtf(ex * ex + ey * ey);
            if (d >= radius) continue;
            float f = d <= 0.75f * radius ? 1 : (radius - d) / (0.25f * radius);
            PointHDR *q = &S->Buffer->Data[y][x];
            if (intelligent) f *= near(&l, q, ref);
            paint(&q->M[layer], f, avers);
        }
    refresh(S, buffer, 1u << layer);
    refresh(S, tbuffer, 1u << layer);
}

EXPORT void FillMask(StructHDR **str, BufferHDR *buffer, BufferHDR *tbuffer,
                     ImageParameters ip, ImageParameters m1, ImageParameters m2, ImageParameters m3, ImageParameters m4,
                     ImageParameters m5, ImageParameters m6, ImageParameters m7, ImageParameters m8, ImageParameters m9,
                     float R, float G, float B, int layer, int intelligent, int avers)
{
    (void)m1; (void)m2; (void)m3; (void)m4; (void)m5; (void)m6; (void)m7; (void)m8; (void)m9;
    StructHDR *S = mask_state(str, layer);
    if (!S) return;
    Look l;
    look(&l, &ip);
    float ref[3] = { R, G, B };
#pragma omp parallel for num_threads(threads(S->Cores))
    for (int y = 0; y < S->Height; y++)
        for (int x = 0; x < S->Width; x++)
        {
            PointHDR *q = &S->Buffer->Data[y][x];
            paint(&q->M[layer], intelligent ? near(&l, q, ref) : 1, avers);
        }
    refresh(S, buffer, 1u << layer);
    refresh(S, tbuffer, 1u << layer);
}

/* op: 0 refresh only, 1 invert, 2 clear, 3 copy src -> layer */
static void mask_op(StructHDR **str, BufferHDR *buffer, BufferHDR *tbuffer, int layer, int op, int src)
{
    StructHDR *S = mask_state(str, layer);
    if (!S || (op == 3 && (src < 1 || src > 9))) return;
    for (size_t i = 0; op && i < (size_t)S->Width * S->Height; i++)
    {
        uint8_t *m = ((PointHDR *)S->Buffer->Ptr)[i].M;
        m[layer] = op == 1 ? 255 - m[layer] : op == 2 ? 0 : m[src];
    }
    refresh(S, buffer, 1u << layer);
    refresh(S, tbuffer, 1u << layer);
}
EXPORT void UpdateMask(StructHDR **str, BufferHDR *buffer, BufferHDR *tbuffer, int layer) { mask_op(str, buffer, tbuffer, layer, 0, 0); }
EXPORT void InvertMask(StructHDR **str, BufferHDR *buffer, BufferHDR *tbuffer, int layer) { mask_op(str, buffer, tbuffer, layer, 1, 0); }
EXPORT void ClearMask(StructHDR **str, BufferHDR *buffer, BufferHDR *tbuffer, int layer) { mask_op(str, buffer, tbuffer, layer, 2, 0); }
EXPORT void CopyMask(StructHDR **str, BufferHDR *buffer, BufferHDR *tbuffer, int srcLayer, int dstLayer)
{
    mask_op(str, buffer, tbuffer, dstLayer, 3, srcLayer);
}

/* ---- TIFF frames, .brivavik rows ---- */
EXPORT void CreateTiffImage(TiffImage *t, int w, int h) { t->Frame = calloc((size_t)(w > 0 ? w : 1) * (h > 0 ? h : 1) * 3, sizeof(uint16_t)); }
EXPORT void DeleteTiffImage(TiffImage *t) { if (t) { free(t->Frame); t->Frame = NULL; } }

EXPORT void CopyTiffImage(TiffImage *t, BufferRGB *b)
{
    if (!t || !t->Frame || !b) return;
    for (int y = 0; y < b->Height; y++)
        for (int x = 0; x < b->Width; x++)
        {
            const uint16_t *s = t->Frame + ((size_t)y * b->Width + x) * 3;
            b->Data[y][x] = (ColorRGB){ s[0] / 65535.0f, s[1] / 65535.0f, s[2] / 65535.0f };
        }
}

EXPORT void ResizeTiffImage(TiffImage *t, int sw, int sh, int dw, int dh)
{
    if (!t || !t->Frame || dw < 1 || dh < 1 || dw > sw || dh > sh) return;
    uint16_t *d = malloc(sizeof(uint16_t) * 3 * (size_t)dw * dh);
    for (int y = 0; y < dh; y++)
        for (int x = 0; x < dw; x++)
        {
            int y0 = (int)((long long)y * sh / dh), y1 = (int)((long long)(y + 1) * sh / dh);
            int x0 = (int)((long long)x * sw / dw), x1 = (int)((long long)(x + 1) * sw / dw);
            unsigned long s[3] = { 0, 0, 0 }, n = (unsigned long)(x1 - x0) * (y1 - y0);
            for (int j = y0; j < y1; j++)
                for (int i = x0; i < x1; i++)
                    for (int c = 0; c < 3; c++) s[c] += t->Frame[((size_t)j * sw + i) * 3 + c];
            for (int c = 0; c < 3; c++) d[((size_t)y * dw + x) * 3 + c] = (uint16_t)((s[c] + n / 2) / n);
        }
    memcpy(t->Frame, d, sizeof(uint16_t) * 3 * (size_t)dw * dh);
    free(d);
}

EXPORT void GetBRIVAVIKData(BufferHDR *b, uint8_t *data, int block, int cores)
{
    (void)cores;
    if (b && block >= 0 && block < b->Height) memcpy(data, b->Data[block], sizeof(PointHDR) * b->Width);
}
EXPORT void SetBRIVAVIKData(BufferHDR *b, const uint8_t *data, int block, int cores)
{
    (void)cores;
    if (b && block >= 0 && block < b->Height) memcpy(b->Data[block], data, sizeof(PointHDR) * b->Width);
}

/* ---- named shared memory (MapBuffer, MapBufferUS, MapBufferY) ---- */
typedef struct Map { void *p; size_t n; int owner; char name[96]; struct Map *next; } Map;
static Map *Maps;
static pthread_mutex_t MapLock = PTHREAD_MUTEX_INITIALIZER;

static void *map_open(const uint16_t *key, int w, int h, size_t elem, int create)
{
    char name[96];
    int k = snprintf(name, sizeof name, "/HDR-Engine-");
    for (int i = 0; key && key[i] && k < (int)sizeof name - 1; i++)
    {
        uint16_t c = key[i];
        name[k++] = (c < 128 && (isalnum(c) || c == '-' || c == '_')) ? (char)c : '_';
    }
    name[k] = 0;
    size_t n = (size_t)(w > 0 ? w : 1) * (h > 0 ? h : 1) * elem;
    int fd = shm_open(name, create ? O_CREAT | O_EXCL | O_RDWR : O_RDWR, 0600);
    if (fd < 0) { fail("%s: %s", name + 1, strerror(errno)); return NULL; }
    struct stat st;
    if (create ? ftruncate(fd, (off_t)n) != 0 : fstat(fd, &st) != 0 || (size_t)st.st_size < n)
    {
        fail("%s: %s", name + 1, create ? strerror(errno) : "smaller than asked");
        close(fd);
        if (create) shm_unlink(name);
        return NULL;
    }
    void *p = mmap(NULL, n, PROT_READ | PROT_WRITE, MAP_SHARED, fd, 0);
    close(fd);
    if (p == MAP_FAILED)
    {
        fail("%s: %s", name + 1, strerror(errno));
        if (create) shm_unlink(name);
        return NULL;
    }
    Map *m = calloc(1, sizeof *m);
    m->p = p; m->n = n; m->owner = create;
    strcpy(m->name, name);
    pthread_mutex_lock(&MapLock);
    m->next = Maps; Maps = m;
    pthread_mutex_unlock(&MapLock);
    ok();
    return p;
}
static void map_close(void *p)
{
    if (!p) return;
    pthread_mutex_lock(&MapLock);
    for (Map **m = &Maps; *m; m = &(*m)->next)
        if ((*m)->p == p)
        {
            Map *f = *m;
            *m = f->next;
            munmap(f->p, f->n);
            if (f->owner) shm_unlink(f->name);
            free(f);
            break;
        }
    pthread_mutex_unlock(&MapLock);
}
EXPORT void *CreateMapBuffer(const uint16_t *key, int w, int h) { return map_open(key, w, h, sizeof(ColorRGB), 1); }
EXPORT void *OpenMapBuffer(const uint16_t *key, int w, int h) { return map_open(key, w, h, sizeof(ColorRGB), 0); }
EXPORT void CloseMapBuffer(void *p) { map_close(p); }
EXPORT void *CreateMapBufferUS(const uint16_t *key, int w, int h) { return map_open(key, w, h, 3 * sizeof(uint16_t), 1); }
EXPORT void *OpenMapBufferUS(const uint16_t *key, int w, int h) { return map_open(key, w, h, 3 * sizeof(uint16_t), 0); }
EXPORT void CloseMapBufferUS(void *p) { map_close(p); }
EXPORT void *CreateMapBufferY(const uint16_t *key, int w, int h) { return map_open(key, w, h, sizeof(float), 1); }
EXPORT void *OpenMapBufferY(const uint16_t *key, int w, int h) { return map_open(key, w, h, sizeof(float), 0); }
EXPORT void CloseMapBufferY(void *p) { map_close(p); }
