/*
 * Gives an operation's outcome; OK is zero and so the default.
 */
using System;

namespace WELLEVIK {
[Serializable]
public enum OperationStatus {

    OK,
    Error

}

}
