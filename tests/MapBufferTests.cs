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
        /// The 16-bit RGB and the float buffers are sized by their element: the last element is shared too.
        /// </summary>
        [Fact]
        public void UsAndYBuffersShareTheirLastElement()
        {
            using (MapBufferUS created = new MapBufferUS(5, 3))
            using (MapBufferUS opened = new MapBufferUS(created.FileName, 5, 3))
            {
                Marshal.WriteInt16(created.Pointer, (5 * 3 * 3 - 1) * 2, 12345);
                Assert.Equal(12345, Marshal.ReadInt16(opened.Pointer, (5 * 3 * 3 - 1) * 2));
            }
            using (MapBufferY created = new MapBufferY(5, 3))
            using (MapBufferY opened = new MapBufferY(created.FileName, 5, 3))
            {
                Marshal.Copy(new float[] { 0.5f }, 0, created.Pointer + (5 * 3 - 1) * 4, 1);
                float[] last = new float[1];
                Marshal.Copy(opened.Pointer + (5 * 3 - 1) * 4, last, 0, 1);
                Assert.Equal(0.5f, last[0]);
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
