/*
 * Lists the image kinds the code distinguishes; JPEG is zero, so a default value is JPEG rather
 * than Undefined.
 */
using System;

namespace WELLEVIK {
[Serializable]
public enum ImageType {

    JPEG,
    TIFF8,
    TIFF16,
    BRIVAVIK,
    BRIVAVIK_JPEG,
    BRIVAVIK_TIFF8,
    BRIVAVIK_TIFF16,
    Undefined,
    PNG,
    TIFF,
    RAW,
    EXR,
    HDR,
    Other,
    Tiff16Raw,
    Jpeg16Raw,
    Jpeg8Raw,
    /// <summary>
    /// These aliases reuse existing values, so Jpeg equals JPEG.
    /// </summary>
    Jpeg = JPEG,
    Tiff8Bits = TIFF8,
    Tiff16Bits = TIFF16,
    Brivavik = BRIVAVIK

}

}
