/*
 * Drives the upgrade popup for one airport counter. ShowPopup stores the counter and its index,
 * picks the matching planet sprites and name, and fills the texts and buttons. It then has
 * SmoothCam focus the counter and show the popup when done. RefreshText computes the next-level
 * figures and the upgrade price that RefreshButton and OnClickUpgradeButton read, so it must run
 * first. The next and previous buttons step the index and reopen the popup on the neighbouring
 * counter, and ClosePopup clears ActivityManager.isOnUI once the camera returns.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class UpgradeCounterPopup : Popup
{
    /// <summary>
    /// These three arrays are indexed by counter index, so each needs an entry for every counter.
    /// </summary>
    [SerializeField] Sprite[] planet = default;
    [SerializeField] Sprite[] header = default;
    [SerializeField] string[] planetName = default;

    [SerializeField] Text planetNameText = default;
    [SerializeField] Text priceText = default;
    [SerializeField] Text buttonUpgradeText = default;
    [SerializeField] Text priceManagerText = default;
    [SerializeField] Text levelText = default;
    [SerializeField] Text passengerPerMinText = default;
    [SerializeField] Text processTimeText = default;
    [SerializeField] Text nextLevelText = default;
    [SerializeField] Text nextPassengerPerMinText = default;
    [SerializeField] Text nextProcessTimeText = default;
    [SerializeField] Text currentTicketPriceText = default;
    [SerializeField] Text nextTicketPriceText = default;

    [SerializeField] Image planetIcon = default;
    [SerializeField] Image popupHeader = default;

    [SerializeField] Button buttonUpgrade = default;
    [SerializeField] Button buttonHireManager = default;

    [SerializeField] GameObject hireManagerButtonGO = default;
    [SerializeField] GameObject buttonPreviousCounterGO = default;
    [SerializeField] GameObject buttonNextCounterGO = default;

    private CounterItem currentItem;
    private SmoothCam smoothCam;
    private int counterIndex;
    private double upgradePrice;
    private string currentPlanetName;

    public void ShowPopup(CounterItem item, int index)
    {
        if (smoothCam == null)
        {
            smoothCam = FindObjectOfType<SmoothCam>();
        }

        GameManager.activityManager.isOnUI = true;
        currentItem = item;
        counterIndex = index;
        planetIcon.sprite = planet[index];
        popupHeader.sprite = header[index];
        currentPlanetName = planetName[index];
        RefreshText();
        RefreshButton();

        // The popup itself shows only in the camera callback, after the focus move.
        smoothCam.FocusOnCounter(base.ShowPopup, counterIndex);
    }

    private void RefreshText()
    {
        planetNameText.text = String.Format("{0} lvl {1}", currentPlanetName, currentItem.level);
        // Counter throughput is one passenger per process: a processTime of 1500 ms is 1.5 s, so
        // 60 / 1.5 gives 40 per minute.
        float passenger = (float)Math.Round(60 / (currentItem.processTime / 1000f), 2);
        passengerPerMinText.text = String.Format("{0} / min", passenger);
        processTimeText.text = String.Format("{0}s", currentItem.processTime / 1000f);
        currentTicketPriceText.text = String.Format("${0}", Util.CurrencyToString(currentItem.ticketPrice));

        int nextLevel = currentItem.level + 1;
        CounterData baseData = currentItem.GetBaseData();
        // Next-level values come from CounterManager and DBCalculator, using the base data and the
        // level after the current one.
        float processTime = GameManager.counterManager.GetCounterProcessTime(currentItem, nextLevel) / 1000f;
        double ticketCoeff = GameManager.counterManager.GetTicketCoeff(currentItem.id, nextLevel);
        double bonusMultiplier = GameManager.counterManager.GetTotalBonusMultiplier(currentItem.id, nextLevel);
        double ticketPrice = DBCalculator.GetCounterTicketPrice(baseData.ticketPrice, nextLevel, ticketCoeff, bonusMultiplier);
        float nextPassenger = (float)Math.Round(60 / processTime, 2); //passenger per minute
        nextPassengerPerMinText.text = String.Format("> {0} / min", nextPassenger);
        nextProcessTimeText.text = String.Format("> {0} s", processTime);
        nextTicketPriceText.text = String.Format("> $ {0}",Util.CurrencyToString(ticketPrice));

        bool isActive = currentItem.isActive;
        double upgradeCoeff = GameManager.counterManager.GetUpgradeCoeff(currentItem.id, nextLevel);
        // An inactive counter is not yet bought, so its stored upgradePrice is the purchase price
        // and the button reads BUY. An active counter is priced for its next level.
        upgradePrice = isActive ? DBCalculator.GetCounterUpgradePrice(baseData.upgradePrice, nextLevel, upgradeCoeff) : currentItem.upgradePrice;
        double managerPrice = Math.Round(currentItem.managerPrice, 2);

        // Shows "FREE" only where RefreshButton honours free money: on counter 0.
        priceText.text = GameManager.activityManager.isFreeMoney && counterIndex == 0 ? "FREE" : String.Format("${0}", Util.CurrencyToString(upgradePrice));
        priceManagerText.text = String.Format("$ {0}", Util.CurrencyToString(managerPrice));
        buttonUpgradeText.text = isActive ? "UPGRADE" : "BUY";
        priceManagerText.gameObject.SetActive(!currentItem.isAuto);
        hireManagerButtonGO.SetActive(!currentItem.isAuto);
    }

    private void RefreshButton()
    {
        ActivityManager activityManager = GameManager.activityManager;
        bool validFreeMoney = activityManager.isFreeMoney && counterIndex == 0;
        bool buttonUpgradeInteractable = activityManager.IsMoneySufficient(upgradePrice) || validFreeMoney;
        // Hiring needs enough money and a counter that is already active.
        bool buttonHireManagerInteractable = activityManager.IsMoneySufficient(currentItem.managerPrice) && currentItem.isActive;

        CounterManager counterManager = GameManager.counterManager;
        // Both arrows need at least one active counter; next also needs a counter after this
        // index, and previous needs one before it.
        bool canNext = counterIndex < counterManager.GetCounterCount() - 1 && counterManager.GetActiveCounterCount() > 0;
        bool canPrevious = counterIndex > 0 && counterManager.GetActiveCounterCount() > 0;

        buttonUpgrade.interactable = buttonUpgradeInteractable;
        buttonHireManager.interactable = buttonHireManagerInteractable;
        buttonNextCounterGO.SetActive(canNext);
        buttonPreviousCounterGO.SetActive(canPrevious);
    }

    public void OnClickUpgradeButton()
    {
        // The price is charged first; the upgrade, the clearing of free money and the refresh
        // happen only when Buy succeeds.
        bool success = GameManager.activityManager.Buy(upgradePrice);
        if (success)
        {
            GameManager.activityManager.isFreeMoney = false;
            GameManager.counterManager.UpgradeCounter(currentItem);
            RefreshText();
            RefreshButton();
        }
    }

    public void OnClickHireManagerButton()
    {
        // Charges the unrounded managerPrice, while the label shows it rounded to two decimals.
        bool success = GameManager.activityManager.Buy(currentItem.managerPrice);
        if (success)
        {
            GameManager.counterManager.AssignManager(currentItem);
            RefreshText();
            RefreshButton();
        }
    }

    public void OnClickNextCounterButton()
    {
        // The field is stepped before the camera move, and the lambda reads it when it runs.
        // ShowPopup then sets isOnUI and focuses on that counter.
        counterIndex += 1;
        CounterItem item = GameManager.counterManager.GetCounterItem(counterIndex);
        smoothCam.GoToCounter(() => { ShowPopup(item, counterIndex); }, counterIndex);
    }

    public void OnClickPreviousCounterButton()
    {
        counterIndex -= 1;
        // RefreshButton hides this button at index 0, which keeps the index from going negative.
        CounterItem item = GameManager.counterManager.GetCounterItem(counterIndex);
        smoothCam.GoToCounter(() => { ShowPopup(item, counterIndex); }, counterIndex);
    }

    public override void ClosePopup()
    {
        GameManager.activityManager.isOnUI = false;
        // The base close runs only after the camera returns to where it was.
        smoothCam.BackToPreviousPosition(base.ClosePopup);
    }
}
