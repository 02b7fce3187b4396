// Stand-in for the UniWebView plug-in (a native web view); the page's text is shown on the console (not the real plug-in).
using System;
using System.Collections;
using System.Net;
using System.Text.RegularExpressions;
using UnityEngine;

public enum UniWebViewTransitionEdge
{
    None = 0,
    Top,
    Left,
    Bottom,
    Right
}

public class UniWebViewEdgeInsets
{
    public int top, left, bottom, right;

    public UniWebViewEdgeInsets(int aTop, int aLeft, int aBottom, int aRight)
    {
        top = aTop;
        left = aLeft;
        bottom = aBottom;
        right = aRight;
    }
}

public static class UniWebViewHelper
{
    // The URL of a file under StreamingAssets.
    public static string streamingAssetURLForPath(string path) => "file://" + Application.streamingAssetsPath + "/" + path;
}

public class UniWebView : MonoBehaviour
{
    public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);
    public delegate bool WebViewShouldCloseDelegate(UniWebView webView);

    public event LoadCompleteDelegate OnLoadComplete;
    public event WebViewShouldCloseDelegate OnWebViewShouldClose;

    public string url;
    public bool toolBarShow;

    UniWebViewEdgeInsets edgeInsets = new UniWebViewEdgeInsets(0, 0, 0, 0);
    bool shown;
    int generation;
    string page;      // the loaded page's HTML, null until one has loaded
    string failure;   // the last load's error

    public UniWebViewEdgeInsets insets
    {
        get { return edgeInsets; }
        set { edgeInsets = value; }
    }

    // Loads `url` with the engine's WWW (http through the hosts setting, or a file URL); OnLoadComplete follows
    // on a later frame.
    public void Load()
    {
        StartCoroutine(Loading(++generation, new WWW(url ?? "")));
    }

    IEnumerator Loading(int gen, WWW www)
    {
        yield return www;
        Finish(gen, www.error == null ? www.text : null, www.error);
    }

    public void LoadHTMLString(string htmlString, string baseUrl)
    {
        int gen = ++generation;
        PendingWork.Begin();
        EngineLoop.RunOnMainThread(() =>
        {
            try
            {
                if (this) Finish(gen, htmlString ?? "", null);
            }
            finally
            {
                PendingWork.End();
            }
        });
    }

    public void Show(bool fade = false, UniWebViewTransitionEdge direction = UniWebViewTransitionEdge.None, float duration = 0.4f, Action finishAction = null)
    {
        shown = true;
        finishAction?.Invoke();
    }

    public void Hide(bool fade = false, UniWebViewTransitionEdge direction = UniWebViewTransitionEdge.None, float duration = 0.4f, Action finishAction = null)
    {
        shown = false;
        finishAction?.Invoke();
    }

    // On the main thread: keeps the page and raises OnLoadComplete (a load replaced by a newer one is dropped).
    void Finish(int gen, string html, string error)
    {
        if (gen != generation) return;
        if (html != null)
        {
            page = html;
            failure = null;
        }
        else
        {
            failure = error ?? "load failed";
        }
        OnLoadComplete?.Invoke(this, html != null, html != null ? null : failure);
    }

    // The phone's back key while the view shows asks whether to close it.
    void Update()
    {
        if (!shown || !Input.GetKeyDown(KeyCode.Escape)) return;
        bool close = true;
        if (OnWebViewShouldClose != null) close = OnWebViewShouldClose(this);
        if (close) Hide();
    }

    // The shown page's text: tags stripped, whitespace collapsed, cut to about 200 characters.
    internal override string Describe()
    {
        if (!shown) return null;
        if (page == null) return failure != null ? "WebView(error: " + failure + ")" : "WebView(loading)";
        string text = Regex.Replace(page, @"<(script|style)\b[^>]*>.*?</\1\s*>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase);
        text = Regex.Replace(text, @"<!--.*?-->|<[^>]*>", " ", RegexOptions.Singleline);
        text = Regex.Replace(WebUtility.HtmlDecode(text), @"\s+", " ").Trim();
        if (text.Length > 200) text = text.Substring(0, 200) + "...";
        return "WebView(\"" + text + "\")";
    }
}
