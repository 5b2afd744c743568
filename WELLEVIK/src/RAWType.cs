/*
 * Classifies RAW input as single or multiple; the default is Single.
 */
using System;

namespace WELLEVIK {
[Serializable]
public enum RAWType {

    Single,
    Multiple,
    Undefined

}

}
