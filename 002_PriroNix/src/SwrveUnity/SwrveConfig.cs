/*
 * Lists Android push provider choices, with NONE valued 3, and the US or EU stack, where US is the
 * zero default.
 */
using System.Collections;
using System.Collections.Generic;

namespace SwrveUnity {
    public enum AndroidPushProvider {
            GOOGLE_GCM,
            AMAZON_ADM,
            GOOGLE_FIREBASE,
            NONE
    };
    
    public enum Stack {
            US,
            EU
    };
}
