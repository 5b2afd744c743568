/*
 * Shared delegates, a colour-space enum, coordinate and buffer structs, and a progress contract
 * for the imaging code. Coordinates and the buffer structs are handed to the native HDR-Engine
 * functions by pointer, so their field order is part of that binary contract.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace WELLEVIK
{
    public delegate void Callback();
    public delegate bool AbortCallback();

    /// <summary>
    /// Serializable with implicit values sRGB = 0, AdobeRGB = 1 and ProPhoto = 2; inserting or
    /// reordering members changes the stored numbers.
    /// </summary>
    [System.Serializable]
    public enum ColorSpace
    {
        sRGB,
        AdobeRGB,
        ProPhoto,
    }

    [System.Serializable]
    public struct Coordinates
    {
        public int X1, Y1;
        public int X2, Y2;
        public int X3, Y3;
        public int X4, Y4;
        public int Left, Right, Top, Bottom;
    }

    /// <summary>
    /// C# structs default to sequential layout, so reordering or adding fields here shifts the
    /// offsets the native side reads.
    /// </summary>
    public struct BufferHDR
    {
        unsafe public void* Ptr;
        unsafe public PointHDR** Data;
        public int HandlesCount, Width, Height, Stride;
    }

    public struct BufferRGB
    {
        unsafe public ColorRGB** Data;
        public int Width;
        public int Height;
        public int Stride;
    }

    public struct BufferY
    {
        unsafe public float** Data;
        public int Width, Height, Stride;
    }

    public struct BufferC
    {
        unsafe public byte** Data;
        public int Width, Height, Stride;
    }

    public interface IProgress
    {
        void Init(String label, int max);
        void SetValue(int value);
        void SetValue(String label, int maxValue, int value);
        void Increase();
        bool Show();
        void Hide();
        void Close(bool result);
        event EventHandler Cancel;
        void Dispose();
    }
}
