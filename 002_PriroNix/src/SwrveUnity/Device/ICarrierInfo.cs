/*
 * Exposes a carrier's name, ISO country code and carrier code as strings.
 */
using System;

namespace SwrveUnity.Device {

public interface ICarrierInfo {
    String GetName();
    String GetIsoCountryCode();
    String GetCarrierCode();
}
}
