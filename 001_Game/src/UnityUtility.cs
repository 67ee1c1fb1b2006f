using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using UnityEngine.U2D;

[Serializable]
public static class UnityUtility
{
    public static bool isTallScreen = false;
    public const float OneSeminote = 0.120455496f;
    public const float HalfSeminote = 0.060227748f;
    [NonSerialized]

    #region Caching
    private static Dictionary<Button, RectTransform> buttonRectCacher = new Dictionary<Button, RectTransform>();
    [NonSerialized]
    private static Dictionary<Button, GameObject> buttonCacher = new Dictionary<Button, GameObject>();
    [NonSerialized]
    private static Dictionary<RectTransform, GameObject> rectCacher = new Dictionary<RectTransform, GameObject>();
    [NonSerialized]
    private static Dictionary<Image, GameObject> imageCacher = new Dictionary<Image, GameObject>();
    [NonSerialized]
    private static Dictionary<MonoBehaviour, GameObject> monoCacher = new Dictionary<MonoBehaviour, GameObject>();
    [NonSerialized]
    private static Dictionary<TextMeshProUGUI, GameObject> textCacher = new Dictionary<TextMeshProUGUI, GameObject>();
    private static Dictionary<string, GameObject> prefabCache = new Dictionary<string, GameObject>(); //new version
    public static Dictionary<string, Sprite> spriteCache = new Dictionary<string, Sprite>(); //new version
    public static Dictionary<string, SpriteAtlas> atlasCache = new Dictionary<string, SpriteAtlas>(); //new version 
    #endregion

    #region RANDOMNESS
    public static void Init() {
        int threshold = EventSystem.current.pixelDragThreshold;
        EventSystem.current.pixelDragThreshold = Mathf.Max(threshold, (int)(threshold * Screen.dpi / 160f));
        Input.multiTouchEnabled = true;
        isTallScreen = false;
    }
    #endregion

    #region TRACING
    public static void Log(object text, string prefixIfLong = "") {
#if LOG
        Debug.Log(text);
#endif
    }

    public static void Warn(object text) {
        Debug.LogWarning(text);
    }
    #endregion

    #region RESOURCE LOADERS

    public static string LoadText(string name) {
        TextAsset myTextAsset = Resources.Load<TextAsset>(name);
        if (myTextAsset == null) {
            Warn("TextAsset not found: " + name);
            return string.Empty;
        }
        return myTextAsset.text;
    }

    public static string[] LoadLines(string name) {
        return LoadText(name).Split('\n');
    }

    public static Sprite LoadSprite(ATLAS atlas_key, string sprite_name) {
        string atlas_name = TextUtility.FromEnum(atlas_key);
        string sprite_path = atlas_name + "/" + sprite_name;

        if (spriteCache.ContainsKey(sprite_path)) //if sprite is found in cache just return it
            return spriteCache[sprite_path];

        // run this if new sprite path and not cached yet
        SpriteAtlas atlas = null;
        if (!atlasCache.ContainsKey(atlas_name)) {
            SpriteAtlas targetAtlas = Resources.Load<SpriteAtlas>(atlas_name);
            atlasCache[atlas_name] = targetAtlas;
            atlas = targetAtlas;
            if (atlas == null) {
                Log("Sprites not found on Atlas: " + sprite_path);
            }
        }
        else {
            atlas = atlasCache[atlas_name];
        }
        if (atlas != null) {
            Sprite sprite = atlas.GetSprite(sprite_name);
            spriteCache[sprite_path] = sprite; //cache the sprite for next time
            if (sprite == null) {
                Log("Sprite not found on Atlas: " + sprite_path);
            }
            else {
                return sprite;
            }
        }

        Sprite resourceSprite = Resources.Load<Sprite>("Sprites/" + sprite_name);
        spriteCache[sprite_path] = resourceSprite; //cache the sprite for next time
        if (resourceSprite == null) {
            Log("Sprite not found on Resources: " + sprite_name);
        }
        return spriteCache[sprite_path];
    }

    #endregion

    #region UI DRAWS
    public static bool DurationText(TextMeshProUGUI tmp, ref long cache, long dur) {
        if (cache == dur) {
            return false;
        }
        cache = dur;
        SetText(tmp, TextUtility.DurationFormatter(dur));
        return true;
    }
    public static bool DigitalClockText(TextMeshProUGUI tmp, ref long cache, long dur) {
        if (cache == dur) {
            return false;
        }
        cache = dur;
        SetText(tmp, TextUtility.DigitalClockFormatter(dur));
        return true;
    }
    public static bool DigitalClockText(TextMeshProUGUI tmp, string format, ref long cache, long dur) {
        if (cache == dur) {
            return false;
        }
        cache = dur;
        SetText(tmp, string.Format(format, TextUtility.DigitalClockFormatter(dur)));
        return true;
    }
    /// <summary>
    /// Gets rect and automatically caches it
    /// </summary>
    public static RectTransform RectOf(Button btn) {
        if (!buttonRectCacher.ContainsKey(btn)) {
            buttonRectCacher[btn] = btn.GetComponent<RectTransform>();
        }
        return buttonRectCacher[btn];
    }
    /// <summary>
    /// Activates cached component
    /// GameObject is automatically cached
    /// Returns if the active state of the button actually changed or not
    /// </summary>
    public static bool ActiveState(Button btn, bool activeState) {
        if (!buttonCacher.ContainsKey(btn)) {
            buttonCacher[btn] = btn.gameObject;
        }
        if (buttonCacher[btn].activeSelf == activeState) {
            return false;
        }
        buttonCacher[btn].SetActive(activeState);
        return true;
    }
    /// <summary>
    /// Activates cached component
    /// GameObject is automatically cached
    /// Returns if the active state of the rect actually changed or not
    /// </summary>
    public static bool ActiveState(RectTransform rect, bool activeState) {
        if (!rectCacher.ContainsKey(rect)) {
            rectCacher[rect] = rect.gameObject;
        }
        if (rectCacher[rect].activeSelf == activeState) {
            return false;
        }
        rectCacher[rect].SetActive(activeState);
        return true;
    }
    /// <summary>
    /// Activates cached component
    /// GameObject is automatically cached
    /// Returns if the active state of the image actually changed or not
    /// </summary>
    public static bool ActiveState(Image img, bool activeState) {
        if (!imageCacher.ContainsKey(img)) {
            imageCacher[img] = img.gameObject;
        }
        if (imageCacher[img].activeSelf == activeState) {
            return false;
        }
        imageCacher[img].SetActive(activeState);
        return true;
    }
    /// <summary>
    /// Activates cached component
    /// GameObject is automatically cached
    /// Returns if the active state of the monobehaviour actually changed or not
    /// </summary>
    public static bool ActiveState(MonoBehaviour mo, bool activeState) {
        if (!monoCacher.ContainsKey(mo)) {
            monoCacher[mo] = mo.gameObject;
        }
        if (monoCacher[mo].activeSelf == activeState) {
            return false;
        }
        monoCacher[mo].SetActive(activeState);
        return true;
    }
    /// <summary>
    /// Activates cached component
    /// GameObject is automatically cached
    /// Returns if the active state of the text actually changed or not
    /// </summary>
    public static bool ActiveState(TextMeshProUGUI tmp, bool activeState) {
        if (!textCacher.ContainsKey(tmp)) {
            textCacher[tmp] = tmp.gameObject;
        }
        if (textCacher[tmp].activeSelf == activeState) {
            return false;
        }
        textCacher[tmp].SetActive(activeState);
        return true;
    }
    /// <summary>
    /// Activates the game object
    /// Returns if the active state of the game object actually changed or not
    /// </summary>
    public static bool ActiveState(GameObject tmp, bool activeState) {
        if (tmp.activeSelf == activeState) {
            return false;
        }
        tmp.SetActive(activeState);
        return true;
    }
    /// <summary>
    /// Sets text to cached component
    /// Returns if the text changed or not
    /// </summary>
    public static bool SetText(TextMeshProUGUI txt, string text) {
        if (txt.text == text)
            return false;
        txt.text = text;
        return true;
    }
    /// <summary>
    /// Use to change Slider state
    /// Returns if the slider changed or not
    /// </summary>
    public static bool SetSlider(Slider slider, float val) {
        if (RandomUtility.FloatEqual(slider.value, val))
            return false;
        slider.value = val;
        return true;
    }
    /// <summary>
    /// Use to change Button state
    /// Returns if the button changed or not
    /// </summary>
    public static bool SetInteract(Button btn, bool canBePressed) {
        if (btn.interactable == canBePressed)
            return false;

        btn.interactable = canBePressed;
        return true;
    }
    /// <summary>
    /// Use to change Slider state
    /// Returns if the slider changed or not
    /// </summary>
    public static bool SetSliderAndMax(Slider slider, float val, float max) {
        bool altered = false;
        if (!RandomUtility.FloatEqual(slider.maxValue, max)) {
            slider.maxValue = max;
            altered = true;
        }
        if (!RandomUtility.FloatEqual(slider.value, val)) {
            slider.value = val;
            altered = true;
        }
        return altered;
    }

    public static bool SetCircleSlider(Image slider, float val) {
        if (!RandomUtility.FloatEqual(slider.fillAmount, val)) {
            slider.fillAmount = val;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Nullify sprite if inactive
    /// </summary>
    public static void ToggleSprite(Button button, Sprite active, bool state) {
        button.image.overrideSprite = state ? active : null;
    }

    /// <summary>
    /// Nullify sprite if inactive
    /// </summary>
    public static void ToggleSprite(Image image, Sprite active, bool state) {
        image.overrideSprite = state ? active : null;
    }

    public static void SetColor(Image img, Color newColor, bool animate = false) {
        if (!(img.color == newColor)) {
            if (animate) {
                img.DOColor(newColor, 0.2f);
            }
            else {
                img.color = newColor;
            }
        }
    }

    public static void SetColor(TextMeshProUGUI txt, Color newColor) {
        if (!(txt.color == newColor)) {
            txt.color = newColor;
        }
    }

    public static void SetCenterFluid(RectTransform rectTransform, float top = 0, float right = 0, float bottom = 0, float left = 0) {
        rectTransform.anchorMin = new Vector2(0.0f, 0.0f);
        rectTransform.anchorMax = new Vector2(1.0f, 1.0f);
        rectTransform.pivot = new Vector2(0.5f, 0.5f);
        rectTransform.offsetMin = new Vector2(left, bottom);
        rectTransform.offsetMax = new Vector2(-right, -top);
    }

    public static void SetForIphoneX(GameObject obj) {
        SetCanvasForIphoneX(obj);
        SetRectTransformForIphoneX(obj.transform.GetChild(0).GetComponent<RectTransform>());
    }
    public static void SetCanvasForIphoneX(GameObject obj) {
        var canvasScaler = obj.GetComponent<CanvasScaler>();
        canvasScaler.matchWidthOrHeight = 0.0f;
    }
    public static void SetRectTransformForIphoneX(RectTransform rectTransform) {
        rectTransform.anchorMin = new Vector2(0.0f, 0.0f);
        rectTransform.anchorMax = new Vector2(1.0f, 1.0f);
        rectTransform.pivot = new Vector2(0.5f, 0.5f);
        rectTransform.offsetMin = new Vector2(0.0f, 30.0f);
        rectTransform.offsetMax = new Vector2(0.0f, -70.0f);
    }
    #endregion

    #region LOADERS

    public static T LoadJson<T>(string name) {
        string json = LoadText(name);
        Log(json, string.Empty);
        return JsonUtility.FromJson<T>(json);
    }

    public static GameObject LoadPrefab(string name) {
        if (prefabCache.ContainsKey(name)) {
            return prefabCache[name];
        }
        GameObject go = Resources.Load<GameObject>("Prefabs/" + name);
        prefabCache[name] = go;
        if (go == null) {
            Warn("Prefab not found: " + name);
            return null;
        }
        return go;
    }
    #endregion

    public class ParticleManager<T> where T : MonoBehaviour {
        public Func<T> spawner;
        public List<T> particles = new List<T>();
        public ParticleManager(Func<T> spawner) {
            this.spawner = spawner;
        }
        public T One() {
            T val = null;
            for (int i = 0; i < particles.Count; i++) {
                T it = particles[i];
                if (!it.gameObject.activeSelf) {
                    val = it;
                    break;
                }
            }
            if (val == null) {
                val = spawner();
                val.name += particles.Count;
                particles.Add(val);
            }
            return val;
        }
        public T At(int at) {
            while (particles.Count <= at)
                particles.Add(spawner());
            return particles[at];
        }
        public static IEnumerator Sequence(params IEnumerator[] sequence) {
            for (int i = 0; i < sequence.Length; i++) {
                while (sequence[i].MoveNext())
                    yield return sequence[i].Current;
            }
        }
    }


    public static Color[] rainbow = new Color[] {
        new Color(1,0.05f,0.05f ),
        new Color(1,0.6f,0 ),
        new Color(1,1,0 ),
        new Color(0.6f,1,0 ),
        new Color(0.05f,1,0.05f ),
        new Color(0,1,0.6f),
        new Color(0,1,1 ),
        new Color(0,0.6f,1),
        new Color(0.05f,0.05f,1),
        new Color(0.6f,0,1 ),
        new Color(1,0,1 ),
        new Color(1,0,0.6f),
    };

    public static float[] HarmonicNotes = new float[] { 1, 1.1204555f, 1.240911f, 1.3011388f, 1.4215943f, 1.5420498f, 1.6625053f, 2 };
    public static Color transparent = new Color(0, 0, 0, 0);

    public static void SetOpacity(Image img, float f) {
        Color c = img.color;
        c.a = f;
        img.color = c;
    }

    public static void TriggerAnimation(Animator animator, string anim, float duration, Action onComplete = null) {
        if (animator.GetBool(anim))
            return;
        animator.SetBool(anim, true);
        DG.Tweening.Sequence q = DOTween.Sequence();
        q.AppendInterval(duration).OnComplete(() => {
            if (onComplete != null)
                onComplete();
            animator.SetBool(anim, false);
        });
    }

    public static void Invoker<T>(Action<T> callbacks, T val) {
        if (callbacks != null) {
            callbacks(val);
        }
        else {
            Log("callbacks is null");
        }
    }

    public static void Invoker(Action callbacks) {
        if (callbacks != null) {
            callbacks();
        }
        else {
            Log("callbacks is null");
        }
    }
}
