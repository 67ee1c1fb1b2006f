/*
 * Drives the train station upgrade popup and reaches TransportStationManager and ActivityManager
 * through singleton accessors. ShowPopup stores the station, fills the texts and buttons, and lets
 * SmoothCam focus the station before the base popup shows. RefreshText computes next-level
 * capacity, travel time, throughput and upgrade price, which RefreshButton and the purchase
 * handlers reuse.
 */
using System;
using PriroNix;
using PriroNix.BaseClass;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UpgradeTransportPopup : Popup
{
    [SerializeField] Text priceText = default;
    [SerializeField] Text priceManagerText = default;
    [SerializeField] Text titleText = default;
    [SerializeField] Text levelText = default;
    [SerializeField] Text passengerPerMinText = default;
    [SerializeField] Text transportCapacityText = default;
    [SerializeField] Text transportTimeText = default;
    [SerializeField] Text nextLevelText = default;
    [SerializeField] Text nextPassengerPerMinText = default;
    [SerializeField] Text nextTransportCapacityText = default;
    [SerializeField] Text nextTransportTimeText = default;

    [SerializeField] GameObject hireManagerButtonGO = default;

    [SerializeField] Button buttonUpgrade = default;
    [SerializeField] Button buttonHireManager = default;

    private TransportStationItem currentItem;
    private SmoothCam smoothCam;
    private double upgradePrice;

    /// <summary>
    /// Read through Singleton on each access rather than stored in a field.
    /// </summary>
    private TransportStationManager transportStationManager => Singleton<TransportStationManager>.Instance;
    private ActivityManager activityManager => Singleton<ActivityManager>.Instance;

    public void ShowPopup(TransportStationItem item)
    {
        if(smoothCam == null)
        {
            smoothCam = FindObjectOfType<SmoothCam>();
        }
        // Set for the whole time the popup is up; ClosePopup clears it.
        activityManager.isOnUI = true;
        currentItem = item;
        RefreshText();
        RefreshButton();

        smoothCam.FocusOnTransportStation(base.ShowPopup);
    }

    private void RefreshText()
    {
        titleText.text = String.Format("Train lvl {0}", currentItem.level);
        // The current rate comes from the station's passengers per second: 1.25 per second shows
        // as 75 / min.
        float passenger = (float)Math.Round(currentItem.passengerTransportedPerSec * 60f, 2);
        passengerPerMinText.text = String.Format("{0} / min", passenger);
        transportCapacityText.text = currentItem.transportCapacity.ToString();
        // Times are kept in milliseconds, so 2500 ms shows as 2.5s.
        transportTimeText.text = String.Format("{0}s", currentItem.transportTime / 1000f);

        int nextLevel = currentItem.level + 1;
        TransportStationData baseData = currentItem.GetBaseData();
        // The capacity and time boosts for the next level come from the manager and feed
        // DBCalculator together with the base data.
        int capacityBonus = transportStationManager.GetCapacityBoost(nextLevel);
        float timeBoost = transportStationManager.GetTimeBoost(nextLevel);
        int nextCapacity = DBCalculator.GetTransportCapacity(baseData.transportCapacity, nextLevel, capacityBonus);
        float travelTime = DBCalculator.GetTransportTravelTime(baseData.transportTime, nextLevel, timeBoost) / 1000f;
        float timePerProcess = travelTime + currentItem.loadingTime / 1000f;
        // Next-level throughput counts travel and loading time: capacity 20 over 5 s gives 4 per
        // second, 240 per minute.
        float capacityPerSec = nextCapacity / timePerProcess;
        float nextPassenger = (float)Math.Round(capacityPerSec * 60, 2);
        nextPassengerPerMinText.text = String.Format("{0} / min", nextPassenger);
        nextTransportCapacityText.text = nextCapacity.ToString();
        nextTransportTimeText.text = String.Format("{0}s", travelTime);

        double upgradeCoeff = transportStationManager.GetUpgradeCoeff(nextLevel);
        // Kept in the field so RefreshButton and OnClickUpgradeButton charge the price the label
        // shows; RefreshText must therefore run before RefreshButton.
        upgradePrice = DBCalculator.GetRocketUpgradePrice(baseData.upgradePrice, nextLevel, upgradeCoeff);
        priceText.text = String.Format("${0}", Util.CurrencyToString(upgradePrice));
        priceManagerText.text = String.Format("${0}", Util.CurrencyToString(currentItem.managerPrice));
        priceManagerText.gameObject.SetActive(!currentItem.isAuto);
        hireManagerButtonGO.SetActive(!currentItem.isAuto);
    }

    private void RefreshButton()
    {
        bool buttonUpgradeInteractable = activityManager.IsMoneySufficient(upgradePrice);
        // Hiring is enabled on money alone; the hire button itself is hidden once isAuto is set.
        bool buttonHireManagerInteractable = activityManager.IsMoneySufficient(currentItem.managerPrice);
        buttonUpgrade.interactable = buttonUpgradeInteractable;
        buttonHireManager.interactable = buttonHireManagerInteractable;
    }

    public void OnClickUpgradeButton()
    {
        // The price is charged first. The upgrade and refresh follow only on a successful Buy, so
        // the labels move on to the next level's price.
        bool success = activityManager.Buy(upgradePrice);
        if (success)
        {
            transportStationManager.UpgradeStation();
            RefreshText();
            RefreshButton();
        }
    }

    public void OnClickHireManagerButton()
    {
        // Hiring follows the same order: pay, assign the manager, then refresh, which hides the
        // hire controls once the station reports isAuto.
        bool success = activityManager.Buy(currentItem.managerPrice);
        if (success)
        {
            transportStationManager.AssignManager();
            RefreshText();
            RefreshButton();
        }
    }

    public override void ClosePopup()
    {
        activityManager.isOnUI = false;
        // The base close runs after the camera returns to its previous position.
        smoothCam.BackToPreviousPosition(base.ClosePopup);
    }
}
