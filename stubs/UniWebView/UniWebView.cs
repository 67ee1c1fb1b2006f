// Stand-in for the UniWebView plugin (UniWebView, UniWebViewMessage): nothing is shown. A web view
// records the URLs it loads (Urls, and every view's in LoadedUrls) and whether it is showing; a
// loaded page fires OnPageStarted and then OnPageFinished (status 200) on the next frame. A test
// plays the page's side with SendMessageFromPage("uniwebview://path?key=value") and RequestClose().
using System;
using System.Collections.Generic;
using UnityEngine;

public class UniWebView : MonoBehaviour
{
    public delegate void PageStartedDelegate(UniWebView webView, string url);
    public delegate void PageFinishedDelegate(UniWebView webView, int statusCode, string url);
    public delegate void PageErrorReceivedDelegate(UniWebView webView, int errorCode, string errorMessage);
    public delegate void MessageReceivedDelegate(UniWebView webView, UniWebViewMessage message);
    public delegate bool ShouldCloseDelegate(UniWebView webView);

    public event PageStartedDelegate OnPageStarted;
    public event PageFinishedDelegate OnPageFinished;
    public event PageErrorReceivedDelegate OnPageErrorReceived;
    public event MessageReceivedDelegate OnMessageReceived;
    public event ShouldCloseDelegate OnShouldClose;

    /// <summary>Every URL any web view loaded, in order.</summary>
    public static readonly List<string> LoadedUrls = new List<string>();
    /// <summary>The web view that loaded last.</summary>
    public static UniWebView Last;

    [NonSerialized] public readonly List<string> Urls = new List<string>();
    [NonSerialized] public Rect Frame;
    [NonSerialized] public RectTransform ReferenceRectTransform;
    [NonSerialized] private string pending;

    public string Url { get; private set; }
    public bool IsShowing { get; private set; }

    public void Load(string url)
    {
        Url = url;
        Urls.Add(url);
        LoadedUrls.Add(url);
        Last = this;
        pending = url;
        Debug.Log("[UniWebView] Load " + url);
    }

    public bool Show()
    {
        IsShowing = true;
        Debug.Log("[UniWebView] Show " + Url);
        return true;
    }

    public bool Hide()
    {
        IsShowing = false;
        Debug.Log("[UniWebView] Hide " + Url);
        return true;
    }

    private void Update()
    {
        FinishLoading();
    }

    /// <summary>Ends the waiting load: OnPageStarted, then OnPageFinished with status 200.</summary>
    public void FinishLoading()
    {
        if (pending == null)
        {
            return;
        }
        string url = pending;
        pending = null;
        if (OnPageStarted != null)
        {
            OnPageStarted(this, url);
        }
        if (OnPageFinished != null)
        {
            OnPageFinished(this, 200, url);
        }
    }

    /// <summary>The page sends a message (a "uniwebview://" URL): OnMessageReceived gets it.</summary>
    public void SendMessageFromPage(string rawMessage)
    {
        if (OnMessageReceived != null)
        {
            OnMessageReceived(this, new UniWebViewMessage(rawMessage));
        }
    }

    /// <summary>The user closes the view (the back button): if OnShouldClose allows it (or no one
    /// asks), the view hides and its object goes. Returns whether it closed.</summary>
    public bool RequestClose()
    {
        bool close = OnShouldClose == null || OnShouldClose(this);
        if (close)
        {
            Hide();
            Destroy(this);
        }
        return close;
    }
}

/// <summary>A message from the page: "scheme://path?key=value&amp;key2=value2".</summary>
public struct UniWebViewMessage
{
    public string RawMessage { get; private set; }
    public string Scheme { get; private set; }
    public string Path { get; private set; }
    public Dictionary<string, string> Args { get; private set; }

    public UniWebViewMessage(string rawMessage) : this()
    {
        RawMessage = rawMessage ?? "";
        Args = new Dictionary<string, string>();
        string rest = RawMessage;
        int schemeEnd = rest.IndexOf("://", StringComparison.Ordinal);
        Scheme = schemeEnd >= 0 ? rest.Substring(0, schemeEnd) : "";
        if (schemeEnd >= 0)
        {
            rest = rest.Substring(schemeEnd + 3);
        }
        int query = rest.IndexOf('?');
        Path = Uri.UnescapeDataString(query >= 0 ? rest.Substring(0, query) : rest).TrimEnd('/');
        if (query < 0)
        {
            return;
        }
        foreach (string part in rest.Substring(query + 1).Split('&'))
        {
            if (part.Length == 0)
            {
                continue;
            }
            int eq = part.IndexOf('=');
            string key = Uri.UnescapeDataString(eq >= 0 ? part.Substring(0, eq) : part);
            Args[key] = eq >= 0 ? Uri.UnescapeDataString(part.Substring(eq + 1)) : "";
        }
    }
}
