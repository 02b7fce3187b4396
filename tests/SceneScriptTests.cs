using Xunit;

/// <summary>Job 12: the scene scripts not on the app's screens, each dragged into the scene with `add`.</summary>
public class SceneScriptTests
{
    static AppSession Started()
    {
        var app = new AppSession();
        app.Start();
        return app;
    }

    [Fact]
    public void TheWebViewCountdownCountsDownToZeroAndStops()
    {
        using var app = Started();
        string[] s = app.Steps("add TopSceneManager", "wait 1.3", "show TopSceneManager", "|", "wait 10.5", "show TopSceneManager");
        Assert.Contains("countDownText \"Show web view in 9s\"", s[0]);
        Assert.DoesNotContain("webview", s[0]);
        Assert.Contains("countDownText \"Show web view in 0s\"", s[1]);
        Assert.Contains("  webview", s[1]);
    }

    [Fact]
    public void TheLocalHtmlPageLoadsItsTextIntoAShownWebView()
    {
        using var app = Started();
        string s = app.Steps("add LocalHTMLSceneManager", "send LocalHTMLSceneManager LoadFromText", "show WebView")[0];
        Assert.Contains("WebView WebView(\"\")", s);
    }

    [Fact]
    public void CameraFocusAndDepthAreSetByTheirScripts()
    {
        using var app = Started();
        string s = app.Steps("add CameraFocusMode", "add EnableCameraDepthInForward", "show \"Main Camera\"", "show EnableCameraDepthInForward")[0];
        Assert.Contains("Main Camera Vuforia(off, autofocus)", s);
        Assert.Contains("EnableCameraDepthInForward [depth Depth]", s);
    }

    [Fact]
    public void APopupRowShowsItsNumber()
    {
        using var app = Started();
        Assert.Contains("txt \"7\"", app.Steps("add Item", "send Item Init 7", "show Item")[0]);
    }

    [Fact]
    public void TheDownloadPanelShowsTitleAndProgressAndHidesAndShowsAgain()
    {
        using var app = Started();
        string[] s = app.Steps("add DownloadProcessPanel", "send DownloadProcessPanel SetTitle 下载中", "send DownloadProcessPanel UpdataProcess 0.375",
            "show DownloadProcessPanel", "|", "send DownloadProcessPanel Exit", "show DownloadProcessPanel", "|", "send DownloadProcessPanel Enter", "show DownloadProcessPanel");
        Assert.Contains("myTitle \"下载中\"", s[0]);
        Assert.Contains("myProcess \"进度：37%\"", s[0]);
        Assert.DoesNotContain("myTitle", s[1]);
        Assert.Contains("DownloadProcessPanel\n  myTitle \"下载中\"", s[2]);
    }

    [Fact]
    public void TheLightSwitchTurnsTheTorchOnAndOff()
    {
        using var app = ArBook.Open();
        string[] s = app.Steps("add SwitchLight", "send SwitchLight SelectBtn", ArBook.Camera, "|", "send SwitchLight SelectBtn", ArBook.Camera);
        Assert.Contains("Vuforia(on, torch, tracking)", s[0]);
        Assert.Contains("Vuforia(on, tracking)", s[1]);
    }
}
