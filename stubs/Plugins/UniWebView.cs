// Stand-in for the UniWebView plug-in (a native web view); the page's text is shown on the console (not the real plug-in).
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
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

    static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { UseProxy = false });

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

    // Loads `url` (http through the hosts setting, or a file:// URL); OnLoadComplete follows on a later frame.
    public void Load()
    {
        int gen = ++generation;
        string address = url ?? "";
        PendingWork.Begin();
        Task.Run(() =>
        {
            string html = null, error = null;
            try
            {
                html = Fetch(address, out error);
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            EngineLoop.RunOnMainThread(() => Finish(gen, html, error));
        });
    }

    public void LoadHTMLString(string htmlString, string baseUrl)
    {
        int gen = ++generation;
        PendingWork.Begin();
        EngineLoop.RunOnMainThread(() => Finish(gen, htmlString ?? "", null));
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

    static string Fetch(string address, out string error)
    {
        error = null;
        if (address.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
        {
            string path = Uri.UnescapeDataString(address.Substring("file://".Length));
            if (File.Exists(path)) return WWW.DecodeText(File.ReadAllBytes(path));
            error = "File not found: " + path;
            return null;
        }
        if (address.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || address.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
        {
            string target = Hosts.Route(address, out error);
            if (target == null) return null;
            using (HttpResponseMessage response = client.GetAsync(target).GetAwaiter().GetResult())
            {
                byte[] body = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                if (response.IsSuccessStatusCode) return WWW.DecodeText(body);
                error = (int)response.StatusCode + " " + response.ReasonPhrase;
                return null;
            }
        }
        error = "Unsupported URL: " + address;
        return null;
    }

    // On the main thread: keeps the page and raises OnLoadComplete (a load replaced by a newer one is dropped).
    void Finish(int gen, string html, string error)
    {
        try
        {
            if (gen != generation || destroyedView) return;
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
        finally
        {
            PendingWork.End();
        }
    }

    bool destroyedView => !this;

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
