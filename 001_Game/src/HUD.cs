/*
 * Shows the player's money, effectiveness and money per second on screen, updating each label when
 * ActivityManager raises the matching event. A money change also plays a short scale pulse on the
 * outlined money text.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using System;

public class HUD : BaseUI
{
    [SerializeField]
    private Text effectivenessHUD;
    [SerializeField]
    private Text moneyPerSecHUD;
    [SerializeField]
    private TextMeshProUGUI moneyOutlineHUD;
    [SerializeField]
    private TextMeshProUGUI moneyHUD;

    // Start is called before the first frame update
    void Start()
    {
        // Handlers are added in Start and never removed.
        ActivityManager _activityManager = GameManager.activityManager;
        // GameManager.activityManager must already exist when Start runs.
        _activityManager.onUpdateMoney += UpdateMoney;
        _activityManager.onUpdateEffectiveness += UpdateEffectiveness;
        _activityManager.onUpdateMoneyPerSec += UpdateMoneyPerSec;
    }

    void UpdateMoney(double value)
    {
        // The same string goes to both the outline label and the main label. Sprite 0 is an inline
        // icon from the TextMeshPro sprite asset.
        string _moneyToString = string.Format("<sprite=0> {0}", Util.CurrencyToString(value));
        moneyOutlineHUD.text = _moneyToString;
        moneyHUD.text = _moneyToString;

        Vector3 largeScale = new Vector3(1.3f,1.3f,1.3f);
        // Resetting the scale and killing running tweens first lets rapid updates restart the
        // pulse from normal size instead of stacking.
        moneyOutlineHUD.transform.localScale = Vector3.one;        
        moneyOutlineHUD.transform.DOKill();
        // Grows to 1.3 over 0.1 s, then shrinks back over another 0.1 s.
        moneyOutlineHUD.transform.DOScale(largeScale,0.1f).OnComplete(()=>{ 
            moneyOutlineHUD.transform.DOScale(Vector3.one,0.1f);
        });
    }

    void UpdateEffectiveness(float value)
    {
        // Rounded to two decimals, so 0.4567 becomes 0.46.
        float _effectiveness = (float)Math.Round(value, 2);
        string _effectText = string.Format("Effectiveness {0}", _effectiveness);
        effectivenessHUD.text = _effectText;

        effectivenessHUD.gameObject.SetActive(false);
    }

    void UpdateMoneyPerSec(double value)
    {
        // The text is updated only when both the transport station and the current rocket station
        // item are automatic.
        bool _isAuto = 
        GameManager.transportStationManager.transportStation.isAuto && 
        GameManager.rocketStationManager.GetRocketStationItem().isAuto;

        if(_isAuto){
            double _moneyPerSecRound = Math.Round(value, 2);
            string _moneyPerSecText = string.Format("MPS {0}", _moneyPerSecRound);
            moneyPerSecHUD.text = _moneyPerSecText;
            
            moneyPerSecHUD.gameObject.SetActive(false);
        }else{
            moneyPerSecHUD.gameObject.SetActive(false);
        }
    }
}
