/*
 * Opens a UniWebView with its toolbar shown, either loading fileName from StreamingAssets or
 * rendering the htmlText string; both loaders get their view from CreateWebView.
 */
using UnityEngine;

public class LocalHTMLSceneManager : MonoBehaviour
{
    public string fileName;

    public string htmlText;

    public void LoadFromFile()
    {
        UniWebView webView = CreateWebView();
        webView.url = UniWebViewHelper.streamingAssetURLForPath(fileName);
        webView.Load();
        webView.Show(false, UniWebViewTransitionEdge.None, 0.4f, null);
    }

    public void LoadFromText()
    {
        UniWebView webView = CreateWebView();
        webView.LoadHTMLString(htmlText, null);
        webView.Show(false, UniWebViewTransitionEdge.None, 0.4f, null);
    }

    UniWebView CreateWebView()
    {
        GameObject go = GameObject.Find("WebView");
        if (go == null)
        {
            go = new GameObject("WebView");
        }
        // Reuses a GameObject named WebView if one exists, but adds a new UniWebView component on
        // every call, so repeated loads add more components to that object.
        UniWebView webview = go.AddComponent<UniWebView>();
        webview.toolBarShow = true;
        return webview;
    }
}
