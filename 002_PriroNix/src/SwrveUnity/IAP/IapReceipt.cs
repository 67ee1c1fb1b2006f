/*
 * Provides a purchase receipt as a Base64-encoded string.
 */
using System;

namespace SwrveUnity.IAP {

public interface IapReceipt {
    
    String GetBase64EncodedReceipt();

}
}
