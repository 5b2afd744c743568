/*
 * Wraps one pointer to unsigned 16-bit samples; copies share that memory.
 */
using System.Runtime.InteropServices;

namespace WELLEVIK {
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct TiffImage {

    public unsafe ushort* Frame;

}

}
