/*
 * Drives the rocket station upgrade popup. ShowPopup stores the station and fills the texts and
 * buttons, then has SmoothCam focus the rocket station before the popup shows. RefreshText works
 * out next-level capacity, travel time, throughput and price through RocketStationManager and
 * DBCalculator, and RefreshButton enables the purchases the player can afford. Purchases go
 * through ActivityManager.Buy and refresh the popup only on success.
 */
using System;
using PriroNix;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UpgradeRocketPopup : Popup
{
    [SerializeField] Text priceText = default;
    [SerializeField] Text priceManagerText = default;
    [SerializeField] Text titleText = default;
    [SerializeField] Text levelText = default;
    [SerializeField] Text passengerPerMinText = default;
    [SerializeField] Text transportCapacityText = default;
    [SerializeField] Text travelTimeText = default;
    [SerializeField] Text nextLevelText = default;
    [SerializeField] Text nextPassengerPerMinText = default;
    [SerializeField] Text nextTransportCapacityText = default;
    [SerializeField] Text nextTravelTimeText = default;

    [SerializeField] GameObject hireManagerButtonGO = default;

    [SerializeField] Button buttonUpgrade = default;
    [SerializeField] Button buttonHireManager = default;

    private RocketStationItem currentItem;
    private SmoothCam smoothCam;
    private double upgradePrice;

    public void ShowPopup(RocketStationItem item)
    {
        if (smoothCam == null)
        {
            smoothCam = FindObjectOfType<SmoothCam>();
        }
        // Marks the game as in a UI state; ClosePopup clears it.
        GameManager.activityManager.isOnUI = true;
        currentItem = item;
        RefreshText();
        RefreshButton();

        smoothCam.FocusOnRocketStation(ShowPopup);
    }

    private void RefreshText()
    {
        titleText.text = String.Format("Rocket lvl {0}", currentItem.level);
        // The current rate comes straight from the station: 0.5 passengers per second shows as 30
        // / min.
        float passenger = (float)Math.Round(currentItem.passengerTransportedPerSec * 60f, 2);
        passengerPerMinText.text = String.Format("{0} / min", passenger);
        transportCapacityText.text = currentItem.transportCapacity.ToString();
        travelTimeText.text = String.Format("{0}s", currentItem.travelTime / 1000f);

        int nextLevel = currentItem.level + 1;
        RocketStationData baseData = currentItem.GetBaseData();
        RocketStationManager manager = GameManager.rocketStationManager;
        int capacityBonus = manager.GetCapacityBoost(nextLevel);
        float timeBoost = manager.GetTimeBoost(nextLevel);
        int nextCapacity = DBCalculator.GetRocketCapacity(baseData.transportCapacity, nextLevel, capacityBonus);
        float travelTime = DBCalculator.GetRocketTravelTime(baseData.transportTime, nextLevel, timeBoost) / 1000f;
        // A trip costs travel time plus loading time, both kept in milliseconds and turned into
        // seconds here.
        float timePerProcess = travelTime + currentItem.loadingTime / 1000f;
        // A capacity of 30 over 8 s of travel and 2 s of loading is 3 per second, shown as 180 /
        // min.
        float nextPassenger = (float)Math.Round(nextCapacity / timePerProcess * 60, 2);
        nextPassengerPerMinText.text = String.Format("{0} / min", nextPassenger);
        nextTransportCapacityText.text = nextCapacity.ToString();
        nextTravelTimeText.text = String.Format("{0}s", travelTime);

        double upgradeCoeff = manager.GetUpgradeCoeff(nextLevel);
        // Stored in the field so RefreshButton and OnClickUpgradeButton use the same price as the
        // label; RefreshText must run before RefreshButton.
        upgradePrice = DBCalculator.GetRocketUpgradePrice(baseData.upgradePrice, nextLevel, upgradeCoeff);
        priceText.text = String.Format("${0}", Util.CurrencyToString(upgradePrice));
        priceManagerText.text = String.Format("${0}", Util.CurrencyToString(currentItem.managerPrice));
        priceManagerText.gameObject.SetActive(!currentItem.isAuto);
        hireManagerButtonGO.SetActive(!currentItem.isAuto);
    }

    private void RefreshButton()
    {
        ActivityManager activityManager = GameManager.activityManager;
        bool buttonUpgradeInteractable = activityManager.IsMoneySufficient(upgradePrice);
        // Unlike the counter popup, hiring here depends only on money.
        bool buttonHireManagerInteractable = activityManager.IsMoneySufficient(currentItem.managerPrice);
        buttonUpgrade.interactable = buttonUpgradeInteractable;
        buttonHireManager.interactable = buttonHireManagerInteractable;
    }

    public void OnClickUpgradeButton()
    {
        // Money is taken first. The station upgrades and the texts refresh only when Buy succeeds,
        // and that refresh then prices the following level.
        bool success = GameManager.activityManager.Buy(upgradePrice);
        if (success)
        {
            GameManager.rocketStationManager.UpgradeStation();
            RefreshText();
            RefreshButton();
        }
    }

    public void OnClickHireManagerButton()
    {
        bool success = GameManager.activityManager.Buy(currentItem.managerPrice);
        if (success)
        {
            GameManager.rocketStationManager.AssignManager();
            RefreshText();
            RefreshButton();
        }
    }

    public override void ClosePopup()
    {
        GameManager.activityManager.isOnUI = false;
        // The base close waits until the camera is back at its previous position.
        smoothCam.BackToPreviousPosition(base.ClosePopup);
    }
}
