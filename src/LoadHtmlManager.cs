/*
 * Shows HTML text in a single toolbar-less UniWebView held by this singleton, created at Start and
 * again on demand after it has been hidden. The view appears only once a load reports success, and
 * the web view's own close request hides and destroys it.
 */
using UnityEngine;

public class LoadHtmlManager : Singleton<LoadHtmlManager> {
    private UniWebView m_UniWebView;

    void  Start()
    {
        InitView();
    }


    public void LoadFromText(string htmlText)
    {
        if (m_UniWebView == null)
        {
            InitView();
        }
        //webview加载html文本
        m_UniWebView.LoadHTMLString(htmlText, null);
    }

    public void InitView()
    {
        m_UniWebView = CreateWebView();
        m_UniWebView.OnLoadComplete += OnLoadComplete;
        m_UniWebView.OnWebViewShouldClose += OnShouldClose;
        // The top inset is half the screen height plus 85, leaving the view in the lower part: on
        // a 1920-high screen the insets are 1045 at the top and 50 on the other sides.
        SetInsets(Screen.height / 2 + 85, 50, 50, 50);
    }

    public void SetInsets(int t = 0, int l = 0, int b = 0, int r = 0)
    {
        m_UniWebView.insets = new UniWebViewEdgeInsets(t, l, b, r);
    }

    public UniWebView CreateWebView()
    {
        // Reuses a GameObject named WebView if one exists, but always adds a new UniWebView
        // component to it.
        GameObject obj = GameObject.Find("WebView");
        if (obj == null)
            obj = new GameObject("WebView");
        UniWebView webView = obj.AddComponent<UniWebView>();
        webView.toolBarShow = false;
        return webView;

    }


    private void OnLoadComplete(UniWebView webView, bool success, string errorMessage)
    {
        if (success)
        {
            webView.Show(false, UniWebViewTransitionEdge.None, 0.4f, null);
        }
        else
        {
            Debug.LogError("Something wrong in webview loading: " + errorMessage);
        }
    }

    public void CloseHtml()
    {
        if (m_UniWebView!=null)
        {
            m_UniWebView.Hide(false, UniWebViewTransitionEdge.None, 0.4f, null);
            m_UniWebView.OnLoadComplete -= OnLoadComplete;
            Destroy(m_UniWebView);
        }
    }

    public void HideHtml()
    {
        if (m_UniWebView != null)
        {
            m_UniWebView.Hide(false, UniWebViewTransitionEdge.None, 0.4f, null);
            m_UniWebView.OnLoadComplete -= OnLoadComplete;
            Destroy(m_UniWebView);
            m_UniWebView = null;
        }
    }

    private bool OnShouldClose(UniWebView view)
    {
        HideHtml();
        return true;
    }
}
