/*
 * Names the input formats; zero, and so the default, is JPEG.
 */
using System;

namespace WELLEVIK {
[Serializable]
public enum InputFormat {

    JPEG,
    TIFF,
    RAW,
    HDR,
    BRIVAVIK

}

}
