// Stand-in for the UniWebView plugin (UniWebView, UniWebViewMessage): nothing is shown. A web view
// holds the URL it loads and whether it is showing; a loaded page fires OnPageStarted and then
// OnPageFinished (status 200) on the next frame. A test plays the page's side with
// SendMessageFromPage("uniwebview://path?key=value").
using System;
using UnityEngine;

public class UniWebView : MonoBehaviour
{
    public delegate void PageStartedDelegate(UniWebView webView, string url);
    public delegate void PageFinishedDelegate(UniWebView webView, int statusCode, string url);
    public delegate void MessageReceivedDelegate(UniWebView webView, UniWebViewMessage message);
    public delegate bool ShouldCloseDelegate(UniWebView webView);

    public event PageStartedDelegate OnPageStarted;
    public event PageFinishedDelegate OnPageFinished;
    public event MessageReceivedDelegate OnMessageReceived;
    public event ShouldCloseDelegate OnShouldClose;

    /// <summary>The web view that loaded last.</summary>
    public static UniWebView Last;

    [NonSerialized] public Rect Frame;
    [NonSerialized] private string pending;

    public string Url { get; private set; }
    public bool IsShowing { get; private set; }

    public void Load(string url)
    {
        Url = url;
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

    /// <summary>Ends the waiting load: OnPageStarted, then OnPageFinished with status 200.</summary>
    private void Update()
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
}

/// <summary>A message from the page: "scheme://path?key=value&amp;key2=value2"; the game reads its path.</summary>
public struct UniWebViewMessage
{
    public string Path { get; private set; }

    public UniWebViewMessage(string rawMessage) : this()
    {
        string rest = rawMessage ?? "";
        int schemeEnd = rest.IndexOf("://", StringComparison.Ordinal);
        if (schemeEnd >= 0)
        {
            rest = rest.Substring(schemeEnd + 3);
        }
        int query = rest.IndexOf('?');
        Path = Uri.UnescapeDataString(query >= 0 ? rest.Substring(0, query) : rest).TrimEnd('/');
    }
}
