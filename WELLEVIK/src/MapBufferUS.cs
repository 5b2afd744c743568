/*
 * Wraps a native buffer from the HDR-Engine library through its US entry points, keeping the
 * returned pointer with the width, height and name used to get it. A new buffer is created under a
 * name of "0" followed by a fresh GUID, or an existing one is opened by a key the caller supplies.
 * Close releases the pointer through the library and sets it to zero; Dispose calls Close only on
 * its first run, guarded by _Disposed.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;

namespace WELLEVIK
{
    public class MapBufferUS : IDisposable
    {
        bool _Disposed = false;

        [DllImport("HDR-Engine", CharSet = CharSet.Unicode, EntryPoint = "CreateMapBufferUS")]
        private static extern IntPtr CreateMapBufferUS(string fileName, int width, int height);

        [DllImport("HDR-Engine", CharSet = CharSet.Unicode, EntryPoint = "OpenMapBufferUS")]
        private static extern IntPtr OpenMapBufferUS(string fileName, int width, int height);

        [DllImport("HDR-Engine", EntryPoint = "CloseMapBufferUS")]
        unsafe private static extern void CloseMapBufferUS(void* buffer);

        public MapBufferUS(int width, int height)
        {
            Width = width;
            Height = height;
            // The generated name stays readable in FileName, so it can be passed later as the key
            // to the opening constructor.
            FileName = "0" + Guid.NewGuid().ToString();
            Pointer = CreateMapBufferUS(FileName, Width, Height);
        }

        public MapBufferUS(string key, int width, int height)
        {
            Width = width;
            Height = height;
            FileName = key;
            Pointer = OpenMapBufferUS(FileName, Width, Height);
        }

        public IntPtr Pointer { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        public string FileName { get; private set; }

        public unsafe void Close()
        {
            CloseMapBufferUS(Pointer.ToPointer());
            Pointer = IntPtr.Zero;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!_Disposed)
            {
                Close();
                _Disposed = true;
            }
        }
    }
}
