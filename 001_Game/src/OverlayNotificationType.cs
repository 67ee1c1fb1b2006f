/// <summary>
/// The station whose overlay notification an EventManager event shows or hides.
/// </summary>
public enum OverlayNotificationType
{
    TransportStation,
    RocketStation
}
