using System;

namespace WELLEVIK {
/// <summary>
/// Implicit numbering from zero makes member order part of the stored value.
/// </summary>
[Serializable]
public enum ImageType2 {

    JPEG,
    TIFF,
    RAW,
    HDR,
    BRIVAVIK

}

}
