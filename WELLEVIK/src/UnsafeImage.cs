/*
 * Holds two untyped image pointers, a bit count, a size and two averages in sequential,
 * 4-byte-packed order.
 */
using System.Runtime.InteropServices;

namespace WELLEVIK {
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct UnsafeImage {

    private unsafe void* Image1;
    private unsafe void* Image2;
    private int BitsCount;
    public int Width;
    public int Height;
    public float Average1;
    public float Average2;

}

}
