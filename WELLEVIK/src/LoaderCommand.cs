/*
 * Lists the loader commands; Align is zero, so a default value means Align rather than Undefined.
 */
using System;

namespace WELLEVIK {
[Serializable]
public enum LoaderCommand {

    Align,
    Undefined,
    Load,
    Save,
    Crop,
    Resize,
    Rotate,
    CopyImage,
    CopyImageF,
    CopyImageUS,
    CopyImageFUS,
    CopyImageY,
    CopyImageYF,
    GetHDRImage,
    GenerateHDR,
    Exit

}

}
