/*
 * Each test adds scene scripts by console command, sets their fields or sends them messages, and
 * checks the printed object tree. `Steps` returns one string per group of commands, with "|"
 * separating the groups. This lets a test compare the same object before and after a wait or a
 * second message. Most tests start a plain session; the HTML test first fills `Settings`, and the
 * torch test opens through `ArBook`.
 */
using System.IO;
using Xunit;

/// <summary>Job 12: the scene scripts not on the app's screens, dragged into the scene with `add` or onto an object with `put`.</summary>
public class SceneScriptTests
{
    /// <summary>
    /// The caller owns the returned session and disposes it with `using`, which also stops its
    /// backend and removes its folder.
    /// </summary>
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
        // After 1.3 s the text reads 9s and there is no webview child. At 11.8 s in total it reads
        // 0s and the webview child is present.
        string[] s = app.Steps("add TopSceneManager", "wait 1.3", "show TopSceneManager", "|", "wait 10.5", "show TopSceneManager");
        Assert.Contains("countDownText \"Show web view in 9s\"", s[0]);
        Assert.DoesNotContain("webview", s[0]);
        Assert.Contains("countDownText \"Show web view in 0s\"", s[1]);
        Assert.Contains("  webview", s[1]);
    }

    [Fact]
    public void TheLocalHtmlPageShowsItsTextAndItsFile()
    {
        using var app = new AppSession();
        string assets = Directory.CreateDirectory(Path.Combine(app.Dir, "assets")).FullName;
        File.WriteAllText(Path.Combine(assets, "page.html"), "<h1>From the file</h1>");
        // Settings are copied into the process environment only at Start, so the streaming-assets
        // folder must be set before it.
        app.Settings["UNITY_STREAMING_ASSETS_PATH"] = assets;
        app.Start();
        string[] s = app.Steps("add LocalHTMLSceneManager", "field LocalHTMLSceneManager htmlText <p>Hello, reader</p>",
            "send LocalHTMLSceneManager LoadFromText", "show WebView", "|",
            "field LocalHTMLSceneManager fileName page.html", "send LocalHTMLSceneManager LoadFromFile", "show WebView");
        // The WebView shows the page's text without its tags, both for the inline HTML and for the
        // file.
        Assert.Contains("WebView WebView(\"Hello, reader\")", s[0]);
        Assert.Contains("WebView(\"From the file\")", s[1]);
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
    public void PopupRowsAndTheCarouselShowWhatTheyAreGiven()
    {
        using var app = Started();
        const string Books = "[{\"bookName\":\"A\",\"bookImg\":\"http://203.0.113.15:8080/img/10001.png\"},{\"bookName\":\"B\",\"bookImg\":\"http://203.0.113.15:8080/img/10002.png\"}]";
        // The second and third AutoScrollButton are addressed as [2] and [3] in the order they
        // were added. Each one gets its own Image child to use as the button prefab.
        string s = app.Steps("add Item", "send Item Init 7", "show Item", "add PageItem", "send PageItem Init [3,5,8]", "show PageItem",
            "add AutoScrollButton", "add Image AutoScrollButton", "field AutoScrollButton bttonPrefab AutoScrollButton/Image",
            "send AutoScrollButton SpawnItems " + Books, "show AutoScrollButton",
            "add AutoScrollButton", "add Image AutoScrollButton[2]", "field AutoScrollButton[2] bttonPrefab AutoScrollButton[2]/Image",
            "send AutoScrollButton[2] SpawnItems {\"bookList\":[]}", "show AutoScrollButton[2]",
            "add AutoScrollButton", "add Image AutoScrollButton[3]", "field AutoScrollButton[3] bttonPrefab AutoScrollButton[3]/Image",
            "send AutoScrollButton[3] SpawnItems {\"bookList\":[{\"bookName\":\"C\",\"bookImg\":\"http://203.0.113.15:8080/img/10003.png\"}]}", "show AutoScrollButton[3]")[0];
        Assert.Contains("txt \"7\"", s);
        Assert.Contains("  prefabItem(Clone)\n    txt \"3\"\n  prefabItem(Clone)\n    txt \"5\"\n  prefabItem(Clone)\n    txt \"8\"\n--", s);
        // Two books give three items: the add button first, then one per book, each sprite named
        // by the last part of its image path. The first book is the centre.
        Assert.Contains("AutoScrollButton Carousel(3 items, centre: A)\n  Image\n  AddBtn sprite=addImage scale=(0.8,0.8,1)\n  A sprite=10001.png\n  B sprite=10002.png", s);
        // An empty bookList leaves only the add button, which then becomes the centre; the "--"
        // marks the end of that show.
        Assert.Contains("AutoScrollButton Carousel(1 items, centre: AddBtn)\n  Image\n  AddBtn sprite=addImage\n--", s);
        // A single book passed inside a {"bookList":...} wrapper is spawned just as the bare array
        // above was.
        Assert.Contains("AutoScrollButton Carousel(2 items, centre: C)\n  Image\n  AddBtn sprite=addImage", s);
        Assert.Contains("\n  C sprite=10003.png", s);
    }

    [Fact]
    public void TheDownloadPanelShowsTitleAndProgressAndHidesAndShowsAgain()
    {
        using var app = Started();
        // A progress of 0.375 is printed as 37%, so the fraction is cut down rather than rounded
        // to 38.
        string[] s = app.Steps("add DownloadProcessPanel", "send DownloadProcessPanel SetTitle 下载中", "send DownloadProcessPanel UpdataProcess 0.375",
            "show DownloadProcessPanel", "|", "send DownloadProcessPanel Exit", "show DownloadProcessPanel", "|", "send DownloadProcessPanel Enter", "show DownloadProcessPanel");
        Assert.Contains("myTitle \"下载中\"", s[0]);
        Assert.Contains("myProcess \"进度：37%\"", s[0]);
        // After Exit the title line disappears from the show. After Enter it comes back with the
        // same text.
        Assert.DoesNotContain("myTitle", s[1]);
        Assert.Contains("DownloadProcessPanel\n  myTitle \"下载中\"", s[2]);
    }

    [Fact]
    public void TheLightSwitchTurnsTheTorchOnAndOff()
    {
        using var app = ArBook.Open();
        // `SwitchLight` is put onto an Image. Each SelectBtn flips both the sprite and the
        // camera's torch, and the second flip restores both.
        string[] s = app.Steps("add Image", "put SwitchLight Image", "show Image", "send Image SelectBtn", "show Image", ArBook.Camera, "|",
            "send Image SelectBtn", "show Image", ArBook.Camera);
        Assert.Contains("Image sprite=TurnOnImage\n--\nImage sprite=TurnOffImage", s[0]);
        Assert.Contains("Vuforia(on, torch, tracking)", s[0]);
        Assert.Contains("Image sprite=TurnOnImage", s[1]);
        Assert.Contains("Vuforia(on, tracking)", s[1]);
        Assert.DoesNotContain("Exception", string.Join("", s));
    }
}
