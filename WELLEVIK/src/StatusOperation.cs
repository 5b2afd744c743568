/*
 * Status fields for sharing between threads; volatile makes each read fetch the current value.
 */
using System;

namespace WELLEVIK {
public struct StatusOperation {

    public volatile int Counter;
    public volatile int ErrorCode;
    public volatile int Abort;
    public volatile int Registered;
    public volatile int Version;	
 
}

}
