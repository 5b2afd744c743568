using System.Runtime.InteropServices;

namespace WELLEVIK
{
    /// <summary>
    /// A 16-bit image owned by the engine (NewImage16/DeleteImage16): frame pointer and size.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public unsafe struct Image16
    {
        public ushort* Frame;
        public int Width, Height;
    }
}
