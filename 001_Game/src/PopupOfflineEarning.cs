/*
 * Shows the amount earned while away and sets ActivityManager.isOnUI while the popup is open;
 * ClosePopup clears it. The amount is rounded to two decimals, so 12.3456 shows as 12.35, and is
 * formatted by Util.CurrencyToString.
 */
using PriroNix;
using PriroNix.BaseClass;
using UnityEngine;
using UnityEngine.UI;

public class PopupOfflineEarning : Popup
{
    [SerializeField] Text earningText;

    private ActivityManager activityManager => Singleton<ActivityManager>.Instance;

    public void ShowPopup(double earning)
    {
        activityManager.isOnUI = true;
        double earnedMoney = System.Math.Round(earning, 2);
        string text = string.Format("YOU GOT\n{0}", Util.CurrencyToString(earnedMoney));
        earningText.text = text;
        base.ShowPopup();
    }

    public override void ClosePopup()
    {
        activityManager.isOnUI = false;
        base.ClosePopup();
    }
}
