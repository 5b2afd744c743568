using System;
using System.Runtime.InteropServices;
using WELLEVIK;
using Xunit;

namespace WELLEVIK.Tests
{
    /// <summary>
    /// Named shared buffers: a MapBuffer created under a fresh key is opened by that key through a second one.
    /// </summary>
    public class MapBufferTests
    {
        /// <summary>
        /// Bytes written through the creator are read through the buffer opened by its key, and back.
        /// </summary>
        [Fact]
        public void OpenedByKeySharesTheBytes()
        {
            // MapBuffer holds one RGB float triple per pixel.
            float[] written = new float[16 * 8 * 3];
            for (int i = 0; i < written.Length; i++)
                written[i] = i * 0.25f;
            using (MapBuffer created = new MapBuffer(16, 8))
            {
                Assert.NotEqual(IntPtr.Zero, created.Pointer);
                Marshal.Copy(written, 0, created.Pointer, written.Length);
                using (MapBuffer opened = new MapBuffer(created.FileName, 16, 8))
                {
                    Assert.NotEqual(IntPtr.Zero, opened.Pointer);
                    float[] read = new float[written.Length];
                    Marshal.Copy(opened.Pointer, read, 0, read.Length);
                    Assert.Equal(written, read);

                    Marshal.Copy(new float[] { -1f }, 0, opened.Pointer, 1);
                    float[] first = new float[1];
                    Marshal.Copy(created.Pointer, first, 0, 1);
                    Assert.Equal(-1f, first[0]);
                }
            }
        }

        /// <summary>
        /// Once the creator is closed its key opens nothing, and Dispose after Close is harmless.
        /// </summary>
        [Fact]
        public void ClosedKeyOpensNothing()
        {
            MapBuffer created = new MapBuffer(4, 4);
            string key = created.FileName;
            created.Close();
            Assert.Equal(IntPtr.Zero, created.Pointer);
            created.Dispose();
            using (MapBuffer opened = new MapBuffer(key, 4, 4))
                Assert.Equal(IntPtr.Zero, opened.Pointer);
            using (MapBuffer unknown = new MapBuffer("0" + Guid.NewGuid().ToString(), 4, 4))
                Assert.Equal(IntPtr.Zero, unknown.Pointer);
        }
    }
}
