/*
 * Fades the cached Image to transparent black over one second with DOTween, then deactivates the
 * GameObject.
 */
using PriroNix;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SplashScreen : BaseUI {
    private Image image;
    private Color toColor = new Color(0f, 0f, 0f, 0f);

    private void Awake() {
        image = GetComponent<Image>();
    }

    public void FadeOut() {
        image.DOColor(toColor, 1.0f).OnComplete(() => {
            gameObject.SetActive(false);
        });
    }
}
