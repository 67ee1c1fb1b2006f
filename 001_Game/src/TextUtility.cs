/*
 * Helpers that turn game values into display text, plus loaders for tab-separated tables. A
 * translation is read by reflection from the public field of `LanguageUtility.X` whose name is the
 * key. Results are cached per key, and both caches are emptied whenever `LanguageUtility.X.Index`
 * differs from the index recorded at the last lookup. The number formatters share one scheme: take
 * the base-10 logarithm, group it by thousands, divide down and add a suffix, with a sprite tag in
 * front for currency-like values. The TSV loaders split the loaded text on newlines and tabs and
 * hand the rows to a caller's callback.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Game.Presenter;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public static class TextUtility {
    /// <summary>
    /// Both lookups call this first, so a string cached under the previous language is never
    /// returned after a switch.
    /// </summary>
    static void ClearTranslationIfLanguageChanged(){
        if(languageCached != LanguageUtility.X.Index){
            translationCache.Clear();
            splittedTranslationCache.Clear();
            languageCached = LanguageUtility.X.Index;
        }
    }
    /// <summary>
    /// On a cache miss the field is read and its ToString is stored. An unknown key makes GetField
    /// return null, so GetValue throws and the catch stores the key itself. The missing key then
    /// shows as its own name and is not looked up again until the language changes.
    /// </summary>
    public static string CachedTranslationOf(string key){
        ClearTranslationIfLanguageChanged();
        try {
            if(!translationCache.ContainsKey(key)){
                translationCache[key] = typeof(LanguageUtility).GetField(key).GetValue(LanguageUtility.X).ToString ();
            }
        } catch(Exception e){
            translationCache[key] = key;
            Debug.Log("Translation not found: " + key + " " + e );
        }
        return translationCache[key];
    }
    /// <summary>
    /// Like CachedTranslationOf but stores the text split on the separator, so "a|b|c" gives three
    /// strings and an unknown key gives a one-element array holding the key. The cache is keyed by
    /// the key alone, so the separator passed on the first call for a key decides the split
    /// returned afterwards.
    /// </summary>
    public static string[] SplittedTranslationOf(string key, char separator = '|'){
        ClearTranslationIfLanguageChanged();
        try {
            if(!splittedTranslationCache.ContainsKey(key)){
                splittedTranslationCache[key] = typeof(LanguageUtility).GetField(key).GetValue(LanguageUtility.X).ToString().Split(separator);
            }
        } catch(Exception e){
            splittedTranslationCache[key] = new string[]{ key };
            Debug.Log("Translation not found: " + key + " " + e );
        }
        return splittedTranslationCache[key];
    }
    static Dictionary<string, string> translationCache = new Dictionary<string, string>();
    static Dictionary<string, string[]> splittedTranslationCache = new Dictionary<string, string[]>();
    /// <summary>
    /// Language index in force when the caches were last filled; compared on every lookup.
    /// </summary>
    static string languageCached = string.Empty;

    [Serializable]
    class Wrapper<T> {
        public T[] array;
    }
    /// <summary>
    /// For example "[1,2]" is parsed as {"array": [1,2]}. Empty input or a null parse result is
    /// logged and gives null.
    /// </summary>
    public static T[] GetJsonArray<T>(string json ) {
        if (json.Length == 0) {
            Debug.Log("TextUtility.GetJsonArray: Invalid JSON.length: " + json.Length);
            return null;
        }
        string newJson = "{ \"array\": " + json + "}";
        Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>(newJson);
        if(wrapper == null) {
            Debug.Log("TextUtility.GetJsonArray: Invalid JSON: " + json );
            return null;
        }
        return wrapper.array;
    }

    /// <summary>
    /// Seconds per day, hour, minute and second, in step with mod and label by index.
    /// </summary>
    static readonly int[] dur = new int[] {
        60 * 60 * 24,
        60 * 60,
        60,
        1
    };
    /// <summary>
    /// Caps each unit's count: hours wrap at 24, minutes and seconds at 60, days at 10000.
    /// </summary>
    static readonly int[] mod = new int[] {
        10000,
        24,
        60,
        60
    };
    static readonly string[] label = new string[] {
        "d", "h", "m", "s"
    };
    /// <summary>
    /// A unit is printed whenever the total reaches that unit, even if its own count is zero. So
    /// 90061 gives " 1d 1h 1m 1s" and 86400 gives " 1d 0h 0m 0s", each with a leading space. With
    /// cutTheSecond the seconds unit is skipped, so 30 seconds gives an empty string. Zero gives
    /// "now" and negatives get a "-" prefix.
    /// </summary>
    public static string DurationFormatter(long sec, bool cutTheSecond = false) {
        string str = string.Empty;
        bool neg = sec < 0;
        if(neg) sec = -sec;
        if(sec == 0) return "now";
        for(int i = 0, len = cutTheSecond ? dur.Length -1 : dur.Length; i < len; i++) {
            if(sec >= dur[i]) {
                str += " " +  (sec / dur[i]) % mod[i] + label[i];
            }
        }
        return (neg ? "-" : string.Empty) + str;
    }
    static string Digit2(int n)  {
        if(n < 10)
            return "0" + n;
        else {
            return string.Empty + n;
        }
    }
    /// <summary>
    /// The input is rounded to whole seconds. Under an hour it shows mm:ss, so 125.6 becomes 126
    /// and shows "02:06". Under a day it shows hh:mm:ss. From one day on it shows whole days only,
    /// such as "1d".
    /// </summary>
    public static string DigitalClockFormatter( double dsec ) {
        int s = (int)Math.Round(dsec);
        if(s < 3600) {
            return Digit2(s / 60 ) + ":" + Digit2(s % 60);
        } else if(s < 24*3600) {
            return Digit2(s / 3600) + ":" + Digit2((s / 60) % 60) + ":" + Digit2(s % 60);
        }
        return (s / ( 24 * 60 * 60 )) + "d";
    }

    /// <summary>
    /// Rounds up, so 0.2 shows "1s". From 3600 on, hours are truncated, so 7199 shows "1h".
    /// </summary>
    public static string ShortDurationFormat(double dsec ) {
        int s = (int)Math.Ceiling(dsec);
        if(s < 3600) {
            return string.Format("{0}s", s);
        } else {
            return string.Format("{0}h", s/3600);
        }
    }
    /// <summary>
    /// Case-insensitive; Enum.Parse throws on text that names no member.
    /// </summary>
    public static T ParseEnum<T> (string aText) {
        return (T) Enum.Parse( typeof(T), aText, true );
    }
    public static string GetString<T>(T t) {
        return string.Format("{0}", t);
    }
    public static string FromEnum<T>(T v) {
        return Enum.GetName(typeof(T),  v);
    }
    /// <summary>
    /// For example {1,2,3} gives "[1, 2, 3]".
    /// </summary>
    public static string PrintArray<T>(T[] t) {
        string str = "[";
        int last = t.Length;
        for(int i = 0; i < last; i++) {
            str += string.Format("{0}{1}",GetString<T>(t[i]), (i < last-1 ? ", " : string.Empty));
        }
        return str + "]";
    }
    /// <summary>
    /// Each element goes on its own line, indented four spaces after its index, with a comma after
    /// all but the last and no brackets.
    /// </summary>
    public static string PrintArrayWithIndex<T>(T[] t) {
        string str = string.Empty;
        int last = t.Length;
        for(int i = 0; i < last; i++) {
            str += string.Format("\n    {0}: {1}{2}",i, GetString<T>(t[i]), (i < last-1 ? "," : string.Empty ));
        }
        return str;
    }
    /// <summary>
    /// An empty string is only logged before parsing goes ahead. FromJsonOverwrite writes only the
    /// fields present in the JSON onto the existing object.
    /// </summary>
    public static void ResetObjFromJson<T>(string json, T res) {
        if (json.Length == 0) {
            Debug.Log("TextUtility.GetJsonObj: Invalid JSON.length: " + json.Length);
        }
        JsonUtility.FromJsonOverwrite(json, res);
    }
    /// <summary>
    /// A cut result is i characters plus "...", so it is i+3 long.
    /// </summary>
    public static string TripleDots(string mailTitle, int i) {
        if(mailTitle.Length <= i) return mailTitle;
        return mailTitle.Substring(0, i) + "...";  
    }
    /// <summary>
    /// Takes seconds since the Unix epoch in UTC and shows them in device local time, using the
    /// current culture's long date and time formats.
    /// </summary>
    public static object DateTimeFormatter(long l) {
        DateTime time = new DateTime(1970,1,1, 0, 0, 0, DateTimeKind.Utc);
        time = time.AddSeconds(l).ToLocalTime();
        return time.ToLongDateString() + " " + time.ToLongTimeString();
    }
    /// <summary>
    /// The join text follows every element, the last one included, so {1,2} with "," gives "1,2,".
    /// </summary>
    public static object Stringify(int[] ints, string join = "") {
        string str = string.Empty;
        foreach(int i in ints) {
            str += "" + i + join;
        }
        return str;
    }

    //DONT USE (stringA).Substring unless it is sure that (startpos < length && maxlen < length - startpos)
    //USE THIS instead for safe substring
    public static string Substr(string txt, int start, int maxlen) {
        // For "hello", start 3 and maxlen 10, maxlen becomes min(2,10)=2 and the result is "lo". A
        // start past the end makes maxlen negative and gives an empty string.
        maxlen = Math.Min(txt.Length - start, maxlen);
        if(maxlen <= 0 || txt.Length < start) return string.Empty;
        return txt.Substring(start, maxlen);
    }
    /// <summary>
    /// A rep of zero or less gives an empty string.
    /// </summary>
    public static string Repeat(string s, int rep) {
        string str = string.Empty;
        for(int i = 0; i < rep; i++)
            str += s;
        return str;
    }
    /// <summary>
    /// The chunk count rounds up, so "abcde" with chunk 2 gives 3 chunks. Substring throws on the
    /// short last chunk and the catch takes the remainder: "ab", "cd", "e". A chunk of 0 throws
    /// DivideByZeroException.
    /// </summary>
    public static List<string> SplitByLength(string input, int chunk) {
        List<string> list = new List<string>();
        int last = input.Length / chunk;
        if(input.Length % chunk != 0) last++;
        for(int i = 0; i < last; i++) {
            try {
                list.Add(input.Substring(i * chunk, chunk));
            } catch {
                list.Add(input.Substring(i * chunk));
            }
        }
        return list;
    }

    /// <summary>
    /// The crystal, like and fame formatters use IntFormatter with thousand set, so 1500 shows
    /// "1.5K". Money goes through AbcFormatter instead.
    /// </summary>
    public static string CrystalFormatter(double num) {
        return "<sprite name=\"crystal2\">" + IntFormatter(num, true);
    }
    public static string MoneyFormatter(double num) {
        return "<sprite name=\"money2\">" + AbcFormatter(num);
    }
    public static string LikeFormatter(double num) {
        return "<sprite name=\"like\">" + IntFormatter(num, true);
    }
    public static string LikeMultiplierFormatter(double num, bool inPercent = false) {
        // Two decimals only when there is a fractional part; the value is rounded up to 0.01, so
        // 1.234 shows "1.24x"; the float error of num * 100 is rounded off first, so 1.1 shows "1.10x".
        string format = Math.Abs(num % 1) > double.Epsilon * 100 ? "N2" : "0";
        string text = (Math.Ceiling(Math.Round(num * 100.0, 6)) / 100.0).ToString(format) + "x";
        if (inPercent) {
            // The percent form replaces the multiplier text and uses the unrounded value, so 1.25
            // shows "125%".
            text = ((num * 100)).ToString("0") + "%";
        }
        return "<sprite name=\"like\">" + text;
    }
    public static string FameFormatter(double num) {
        return "<sprite name=\"fame\">" + IntFormatter(num, true);
    }
    /// <summary>
    /// pow is the truncated base-10 log and i the thousands group. Below 1000, and without thousand
    /// also up to 999,999, the full grouped number is shown, such as "12,345". Otherwise the value
    /// is divided down, so 1,500,000 has pow 6 and i 2 and shows "1.5M". Past "Q", i=6 gives "AA",
    /// i=31 "ZZ" and i=32 "AAA".
    /// </summary>
    public static string IntFormatter(double num, bool thousand = false) {
        if(Double.IsNaN(num)) {
            return ".";
        }
        if(Double.IsInfinity(num)) {
            return "~"; 
        }
        if(num == 0) {
            return "0";
        }
        bool neg = num < 0;
        if (neg)
            num = -num;
        int pow = (int)Math.Log10(num);    
        int i = pow / 3;    
        if(i == 0 || (i == 1 && !thousand)) {
            return (neg ? "-" : string.Empty) + num.ToString("N0");
        }
        num /= Math.Pow(1000.0, Math.Max(0, i));

        // One decimal only when a fractional part remains, so 2,000,000 shows "2M" rather than
        // "2.0M".
        string format = Math.Abs(num % 1) > double.Epsilon * 100 ? "N1" : "0";
        string text = (neg ? "-" : string.Empty) + num.ToString(format);

        switch(i) {
            case 1:  return text + "K";
            case 2:  return text + "M";
            case 3:  return text + "B";
            case 4:  return text + "T";
            case 5:  return text + "Q";
            default:
                char suffix = (char)(65 + (i - 6) % 26);
                return text + new string(suffix, 2 + (i - 6) / 26);
        }
    }
    /// <summary>
    /// Below 1000 the value keeps two decimals unless its hundredths truncate to zero, so 12.5
    /// shows "12.50", 12 shows "12" and 2.004 shows "2". From 1000 to 999,999 it shows a whole
    /// grouped number. Above that, sep and a 70% size rich-text tag come before the word, so
    /// 2,500,000 shows "2.50 &lt;size=70%&gt;million".
    /// </summary>
    public static string AbcFormatter(double num, char sep = ' ') {
        if (double.IsNaN(num)) {
            return ".";
        }
        if (double.IsInfinity(num)) {
            return "~";
        }
        if (num == 0) {
            return "0";
        }
        bool neg = num < 0;
        if (neg)
            num = -num;
        int pow = (int) Math.Log10(num);
        int i = pow / 3;
        bool round = (int)(num * 100d) % 100 == 0;
        if (i == 0) {
            return (neg ? "-" : string.Empty) + num.ToString(round ? "N0" : "N2");
        }
        if (i == 1) {
            return (neg ? "-" : string.Empty) + num.ToString("N0");
        }
        num /= Math.Pow(1000.0, Math.Max(0, i));
        round = (int)(num * 100d) % 100 == 0;
        string text = (neg ? "-" : string.Empty) + num.ToString(round ? "N0" : "N2");

        switch (i) {
            case 2:
                return text + sep + "<size=70%>million";
            case 3:
                return text + sep + "<size=70%>billion";
            case 4:
                return text + sep + "<size=70%>trillion";
            case 5:
                return text + sep + "<size=70%>quadrillion";
            default:
                char suffix = (char)(65 + (i - 6) % 26);
                return text + sep + "<size=70%>" + new string(suffix, 2 + (i - 6) / 26);
        }
    }
    /// <summary>
    /// Keeps Unicode letters, digits and underscores, so "a-b c_1" gives "abc_1".
    /// </summary>
    public static string CleanAZ(string input) {
        int length = 0;
        char[] destinationArray = new char[input.Length];
        for (int i = 0; i < input.Length; i++)
        {
            if (char.IsLetterOrDigit(input[i]) || input[i] == '_')
            {
                destinationArray[length] = input[i];
                length++;
            }
        }
        System.Array.Resize<char>(ref destinationArray, length);        
        return new string(destinationArray);
    }
    /// <summary>
    /// Searches t and its children, and fills each label from the same GameObject's
    /// TextMeshProUGUI. It throws on the first one that lacks it. RefreshTextWithCallback needs
    /// these labels set, so run this first.
    /// </summary>
    public static Translatable[] FindTranslatables(Transform t) {
        Translatable[] ts = t.GetComponentsInChildren<Translatable>();
        foreach(Translatable tr in ts) {
            tr.label = tr.GetComponent<TextMeshProUGUI>();
            if(tr.label == null) throw new Exception("Translatable " + tr.name + " does not have TextMeshPro component");
        }
        return ts;
    }
    /// <summary>
    /// Without a callback only keys[0] is translated; a callback receives the whole keys array and
    /// returns the text.
    /// </summary>
    public static void RefreshTextWithCallback(Translatable[] ts, Func<Translation[], string> tr = null) {
        foreach(Translatable t in ts) {
            if(tr == null) {
                UnityUtility.SetText(t.label, LanguageUtility.Translate(t.keys[0]));
            } else  {
                UnityUtility.SetText(t.label, tr(t.keys));
            }
        }
    }
    /// <summary>
    /// Generation settings are taken once, from the Text and its rect size at construction, so
    /// later changes to either are not reflected. The TextGenerator is static and shared by all
    /// instances.
    /// </summary>
    public class LengthCalculator {
        static TextGenerator textGen;
        TextGenerationSettings generationSettings;
        public LengthCalculator(UnityEngine.UI.Text text) {
            if(textGen == null) textGen = new TextGenerator();
            generationSettings = text.GetGenerationSettings(text.rectTransform.rect.size);
        }
        public float PreferredHeight( string text ) {
            return textGen.GetPreferredHeight(text, generationSettings );
        }
        public float PreferredWidth( string text ) {
            return textGen.GetPreferredWidth(text, generationSettings );
        }
    }
    /// <summary>
    /// Divides by 1024 up to TB, so 1536 gives "1.5 KB". "0.##" drops trailing zeros, and values
    /// past TB stay in TB.
    /// </summary>
    public static string FileSize(double len) {
        string[] sizes = {"B", "KB", "MB", "GB", "TB"};
        int order = 0;
        while (len >= 1024 && order < sizes.Length - 1) {
            order++;
            len = len / 1024;
        }
        return string.Format("{0:0.##} {1}", len, sizes[order]);
    }
    /// <summary>
    /// P2 multiplies by 100, so 0.1234 shows 12.34 with the current culture's percent sign.
    /// </summary>
    public static string Percent(double p) {
        return string.Format("{0:P2}", p);
    }
    public static int ParseInt(string s) {
        // Empty input gives 0 silently; text that fails to parse is logged and also gives 0. The
        // tables write numbers with a '.' decimal point whatever the player's culture.
        if(s == string.Empty) return 0;
        int val = 0;
        if(!int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out val)) {
            UnityUtility.Log("Invalid Int: " + s);
        }
        return val;
    }
    public static float ParseFloat(string s) {
        if(s == string.Empty) return 0;
        float val = 0;
        // AllowThousands with the invariant culture accepts ',' group separators, so "1,234.5"
        // parses as 1234.5. On failure TryParse leaves 0, which is logged and returned.
        if(!float.TryParse(s, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out val)) {
            UnityUtility.Log("Invalid Float: " + s);
        }
        return val;
    }
    public static double ParseDouble(string s) {
        if(s == string.Empty) return 0;
        Double val = 0;
        if(!Double.TryParse(s, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out val)) {
            UnityUtility.Log("Invalid Double: " + s);
        }
        return val;
    }
    /// <summary>
    /// A row whose first cell equals firstCell becomes the header for the rows after it, until the
    /// next such row. Rows before any header meet an empty header, so they pass the length check.
    /// Only '\n' is split on, so a '\r' from Windows line endings stays on each row's last cell.
    /// </summary>
    public static void LoadTsv(string fileName, string firstCell, Action<string[], string[]> parseFunc) {
        string text = UnityUtility.LoadText(fileName);
        if(text == string.Empty) {
            throw new Exception("Failed loading " + fileName + ": file not found?");
        }
        string[] rows = text.Split('\n');
        string[] mainIndex = new string[] {};
        foreach(string row in rows) {
            string[] cells = row.Split('\t');
            if(cells.Length <= 1) continue; //prevents blankline
            if(cells[0] == firstCell) {
                mainIndex = cells;
            } else {
                // Extra cells are allowed, but a row shorter than its header logs both rows and
                // throws.
                if(cells.Length < mainIndex.Length) {
                    UnityUtility.Log(string.Join("|", mainIndex));
                    UnityUtility.Log(string.Join("|", cells));
                    throw new Exception("Failed loading " + fileName + ": cells count mismatch: " + cells.Length);
                }
                parseFunc(mainIndex, cells);
            }
        }
    }
    /// <summary>
    /// Same loading and blank-row skipping as LoadTsv, with no header handling. The callback
    /// receives all rows at once.
    /// </summary>
    public static void LoadTsvAsObject(string fileName, Action<List<string[]>> parseFunc) {
        string text = UnityUtility.LoadText(fileName);
        if(text == string.Empty) {
            throw new Exception("Failed loading " + fileName + ": file not found?");
        }
        List<string[]> lines = new List<string[]>();
        string[] rows = text.Split('\n');
        foreach(string row in rows) {
            string[] cells = row.Split('\t');
            if(cells.Length <= 1) continue; //prevents blankline
            lines.Add(cells);
        }
        parseFunc(lines);
    }  
}
