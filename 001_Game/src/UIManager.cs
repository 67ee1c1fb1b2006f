/*
 * Keeps references to the splash screen and four popups, and forwards show calls to them. The
 * popups are found among this object's children when Awake runs. Other managers can then open a
 * popup through this singleton without looking it up themselves.
 */
using PriroNix.BaseClass;
using Game;
using UnityEngine;

public class UIManager : SingletonBehaviour<UIManager> {
  public SplashScreen splashScreen;

  [HideInInspector]
  public UpgradeCounterPopup popupUpgradeCounter;

  [HideInInspector]
  public UpgradeTransportPopup popupUpgradeTransport;

  [HideInInspector]
  public UpgradeRocketPopup popupUpgradeRocket;

  [HideInInspector]
  public PopupOfflineEarning popupOfflineEarning;

  /// <summary>
  /// Without the includeInactive argument, GetComponentInChildren searches only active objects, so
  /// each popup must be active when Awake runs or its field stays null.
  /// </summary>
  private void Awake () {
    popupUpgradeCounter = GetComponentInChildren<UpgradeCounterPopup> ();
    popupUpgradeTransport = GetComponentInChildren<UpgradeTransportPopup> ();
    popupUpgradeRocket = GetComponentInChildren<UpgradeRocketPopup> ();
    popupOfflineEarning = GetComponentInChildren<PopupOfflineEarning> ();
  }

  public void splashScreenFadeOut () {
    splashScreen.FadeOut ();
  }

  public void ShowUpgradeCounterPopup (CounterItem item, int index) {
    popupUpgradeCounter.ShowPopup (item, index);
  }

  public void ShowUpgradeTransportPopup (TransportStationItem item) {
    popupUpgradeTransport.ShowPopup (item);
  }

  public void ShowUpgradeRocketPopup (RocketStationItem item) {
    popupUpgradeRocket.ShowPopup (item);
  }

  public void ShowOfflineEarningPopup (double offlineEarning) {
    popupOfflineEarning.ShowPopup (offlineEarning);
  }
}
