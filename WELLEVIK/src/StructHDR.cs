/*
 * Groups image and cropped dimensions, a rectangle, a core count, three HDR buffer pointers, a
 * scale, an untyped engine pointer and flag bytes.
 */
using System;

namespace WELLEVIK {
public struct StructHDR {

    public int Width, Height;
    public int CWidth, CHeight;
    public int Left, Top;
    public int Right, Bottom;
    public int Cores;
    public unsafe BufferHDR* Buffer;
    public unsafe BufferHDR* CBuffer;
    public unsafe BufferHDR* TBuffer;
    public float Scale;
    public unsafe void* Engine;
    public byte HDR;
    public byte T1, T2, T3;

}

}
