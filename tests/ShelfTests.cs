/*
 * Each test arranges the server's purchases and shelves and the phone's cached bundles before the
 * app logs in. It then drives the bookshelf and local-book screens with console commands. Checks
 * cover the printed screens, the server's collections (read under `Server.Sync`, the lock the
 * server also holds), and files in the persistent folder. `HoldServer` stalls the backend by
 * holding that same lock, so a download can be cancelled mid-flight. Bundles are either the real
 * book bundle with its MD5 or wrong bytes paired with that MD5.
 */
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

/// <summary>Job 8: the bookshelf, its downloads and the MD5 check.</summary>
public class BookshelfTests
{
    /// <summary>
    /// This is the path of the first book tile; adding "[2]" picks the second tile with the same
    /// name.
    /// </summary>
    const string Rack = "Canvas/BookMainUIState/bookrackRoot/BookItem(Clone)";

    [Fact]
    public void ShelfShowsEachBookWithItsDownloadState()
    {
        using var app = new AppSession();
        app.Post("buyBook.do", "userId=20001&bookId=10002");
        app.Shelf("10001", "10002", "10003");
        // Only 10001 and 10002 have bundles on the phone. 10003 has none, even though all three
        // are on the shelf.
        app.Cache(("10001", app.Book1().bundle, app.Book1().bundleMd5), ("10002", app.Book1().bundle, app.Book1().bundleMd5));
        app.LogIn();
        string screen = app.Do("click Canvas/HomePageState/bookTrackBt", "show Canvas/BookMainUIState/bookrackRoot");
        // `End` runs before the marks are read, but `screen` was captured earlier, so later checks
        // use the shelf as it was first shown.
        Assert.Contains("\n  updateBook [button]", app.End("send \"" + Rack + "[2]\" OnClickOneBook", "show Canvas/BookDetailUIState"));
        (bool, bool) Marks(string author) => (StoreSteps.Item(screen, author).Contains("downloadImage"), StoreSteps.Item(screen, author).Contains("updateImage"));
        // The expected marks are one tile with neither mark, one with only the update mark, and
        // one with only the download mark.
        Assert.Equal((false, false), Marks("作者：王建华"));
        Assert.Equal((false, true), Marks("作者：李敏"));
        Assert.Equal((true, false), Marks("作者：陈晓东"));
        // The shelf ends with an empty tile, and no selection or active markers appear outside the
        // local-book panel.
        Assert.Contains("EmptyBookItem(Clone) [button]", screen);
        Assert.DoesNotContain("duihao", screen);
        Assert.DoesNotContain("activeGo", screen);
    }

    [Fact]
    public void DownloadShowsItsProgressAndCancelSavesNothing()
    {
        using var app = new AppSession();
        app.Post("buyBook.do", "userId=20001&bookId=10001");
        app.Shelf("10001");
        app.LogIn();
        app.Do("click Canvas/HomePageState/bookTrackBt", "send \"" + Rack + "\" OnClickOneBook");
        // The Log callback sees every request line. When the add-to-shelf request arrives, the
        // server is held so the download cannot finish before the cancel.
        app.Server.Log = line =>
        {
            if (line.Contains("/fyapp/addBookShelf.do"))
            {
                // The console waits up to 15 s for a command's requests: the hold outlasts the two before the cancel.
                HoldServer(app, 33);
            }
        };
        string started = app.Do("send " + StoreSteps.Detail + " Onclick_ConfirmBtn", "show Canvas/TipsPnael", "send Canvas/TipsPnael DownloadCancel");
        string screen = app.End("wait 0.5", "show Canvas/TipsPnael");
        Assert.Contains("下载地址：" + app.Book1().downloadUrl, started);
        // Before the cancel, the panel shows the download title at 0% with a zero fill.
        Assert.Matches("downloadPanel\\s+downloadSlider fill=0\\s+downloadTitle \"下载资源\"\\s+downloadProcess \"0%\"", started);
        Assert.Contains("取消下载啦", started);
        Assert.DoesNotContain("downloadPanel", screen);
        Assert.DoesNotContain("downloadTitle", screen);
        // Half a second after the cancel, the panel is gone and no bundle file has been written.
        Assert.False(File.Exists(Path.Combine(app.Persistent, "10001.u3d")));
    }

    [Fact]
    public void AfterSignOutTheGuestShelfOpensADefaultBook()
    {
        using var app = new AppSession();
        app.Shelf("10003", "10002", "10001");
        app.LogIn();
        // Once the user signs out, the guest shelf's first tile opens the first book's detail,
        // regardless of the account's shelf order.
        string screen = app.End("click Canvas/HomePageState/bookTrackBt", "click Canvas/BookMainUIState/userBtn", "click Canvas/UserUIState/quitLoginBtn",
            "send \"" + Rack + "\" OnClickOneBook", "show Canvas");
        Assert.Contains("bookTitle \"" + app.Book1().bookName + "\"", screen);
        Assert.DoesNotContain("Exception", screen);
    }

    [Theory]
    [InlineData("BookItem(Clone)", "ScanUIState")]
    [InlineData("EmptyBookItem(Clone)", "StoreUIState")]
    public void ReloadedLocalShelfTilesTakeTheirClick(string tile, string next)
    {
        using var app = new AppSession();
        var b = app.Book1();
        app.Cache(("10001", b.bundle, b.bundleMd5));
        // The saved entry copies the first book's fields but uses the bundle's MD5 as bookMd5, so
        // the cached bundle matches its recorded hash.
        var saved = new BookInfo { bookId = b.bookId, bookPublish = b.bookPublish, bookImg = b.bookImg, downloadUrl = b.downloadUrl, bookMd5 = b.bundleMd5 };
        // The local list is written into the JsonTest folder before login. The ReloadLocalBook
        // message later rebuilds the shelf from it.
        File.WriteAllText(Path.Combine(app.Persistent, "JsonTest", "localbooklist.json"), new LocalBookListData { bookList = { saved } }.SaveToString());
        app.LogIn();
        string screen = app.End("click Canvas/HomePageState/bookTrackBt", "send Canvas/BookMainUIState ReloadLocalBook",
            "send \"Canvas/BookMainUIState/bookrackRoot/" + tile + "\" OnClickOneBook", "show Canvas");
        // The filled tile leads to the scan screen and the empty tile to the store; in both cases
        // the shelf screen is left.
        Assert.Contains("\n  " + next, screen);
        Assert.DoesNotContain("BookMainUIState", screen);
    }

    [Fact]
    public void DownloadRefusedByTheServerStartsNothing()
    {
        using var app = new AppSession();
        app.LogIn();
        app.OpenDetail();
        // The book list is cleared only after the detail screen is open, and under the server's
        // lock, so only the download request meets the refusal.
        lock (app.Server.Sync)
        {
            app.Server.Books.Clear();
        }
        string screen = app.End("send Canvas/DownloadHintUIState OnEnter x", "send Canvas/DownloadHintUIState Onclick_ConfirmBtn", "show Canvas");
        // The refused download leaves the store and detail screens open and never opens the shelf.
        Assert.Contains("\n  StoreUIState", screen);
        Assert.Contains("\n  BookDetailUIState", screen);
        Assert.DoesNotContain("BookMainUIState", screen);
    }

    [Fact]
    public void AFullDownloadShowsAHundredPercent()
    {
        using var app = new AppSession();
        app.Start();
        // The panel is driven by direct messages, so no server download is involved.
        string screen = app.End("send Canvas/TipsPnael DownloadPanelEnter", "send Canvas/TipsPnael UpdataDownloadProcess 1", "show Canvas/TipsPnael");
        Assert.Contains("downloadSlider\n    downloadTitle\n    downloadProcess \"100%\"", screen);
    }

    [Fact]
    public void TheDefaultBookListLoadsFromTheAppsFiles()
    {
        using var app = new AppSession();
        app.Start();
        Assert.Contains("默认书籍加载完成", app.End("send BookDataManager LoadDefaultBookList"));
    }

    /// <summary>Keeps the server from answering any further request for that many seconds.</summary>
    static void HoldServer(AppSession app, int seconds)
    {
        // The event makes this method return only once the thread holds the lock, so the next
        // request is sure to block. Being a background thread, it cannot keep the test process
        // alive.
        var held = new ManualResetEventSlim();
        new Thread(() =>
        {
            lock (app.Server.Sync)
            {
                held.Set();
                Thread.Sleep(seconds * 1000);
            }
        }) { IsBackground = true }.Start();
        held.Wait();
    }

    [Fact]
    public void BundleNotMatchingItsMd5OffersTheDetailInsteadOfLoading()
    {
        using var app = new AppSession();
        app.Shelf("10001");
        // Three bytes are stored under the real bundle's MD5, so the check fails. The detail
        // screen is offered instead, and no xml file appears for the book.
        app.Cache(("10001", new byte[] { 1, 2, 3 }, app.Book1().bundleMd5));
        app.LogIn();
        string screen = app.End("click Canvas/HomePageState/bookTrackBt", "send \"" + Rack + "\" OnClickOneBook", "show Canvas");
        Assert.Contains("  BookDetailUIState", screen);
        Assert.DoesNotContain("ScanUIState", screen);
        Assert.False(File.Exists(Path.Combine(app.Persistent, "10001.xml")));
    }

    [Fact]
    public void LocalBookOnTheShelfOpensTheScanScreen()
    {
        using var app = new AppSession();
        app.Shelf("10001");
        app.Cache(("10001", app.Book1().bundle, app.Book1().bundleMd5));
        app.LogIn();
        // A bundle matching its MD5 opens the scan screen, and the Circuit image target is added
        // under ARManager.
        string screen = app.End("click Canvas/HomePageState/bookTrackBt", "send \"" + Rack + "\" OnClickOneBook", "show Canvas", "show ARManager/ImageTargets");
        Assert.Contains("  ScanUIState", screen);
        Assert.DoesNotContain("BookMainUIState", screen);
        Assert.Contains("Circuit ImageTarget(Circuit)", screen);
    }
}

/// <summary>Job 8: the local book panel (select, select all, delete for a guest and for an account).</summary>
public class LocalBookTests
{
    const string Panel = "Canvas/BookMainUIState/LocalBookPanel";
    /// <summary>
    /// This is the first book tile inside the local-book panel; "[2]" addresses the second.
    /// </summary>
    const string Item = Panel + "/bookMyBookRoot/BookItem(Clone)";

    /// <summary>Opens the local book panel over the shelf of the account.</summary>
    static void OpenPanel(AppSession app)
    {
        // `LogIn` starts the app and logs in. The shelf's deleteBtn is what opens the local-book
        // panel.
        app.LogIn();
        app.Do("click Canvas/HomePageState/bookTrackBt", "click Canvas/BookMainUIState/deleteBtn");
    }

    [Fact]
    public void SelectMarksOnlyTheChosenBook()
    {
        using var app = new AppSession();
        app.Shelf("10001", "10002");
        OpenPanel(app);
        // With two books, splitting at "(Clone)" gives three parts: the text before the first
        // tile, the first tile, and the second tile with everything after it, including the
        // allSelect label.
        string[] items = app.End("send \"" + Item + "[2]\" OnClickOneBook", "show " + Panel).Split("(Clone)");
        Assert.Equal(3, items.Length);
        Assert.DoesNotContain("duihao", items[1]);
        Assert.Contains("duihao", items[2]);
        Assert.Contains("allSelect \"全选\"", items[2]);
    }

    [Fact]
    public void SelectAllMarksEveryBookAndAgainClearsThem()
    {
        using var app = new AppSession();
        app.Shelf("10001", "10002");
        OpenPanel(app);
        string screen = app.End("send " + Panel + " BtnSelectAll", "show " + Panel, "send " + Panel + " BtnSelectAll", "show " + Panel);
        // The leading "\n" lets the first show split like the second, and Skip(1) drops the text
        // before the first panel.
        string[] shows = ("\n" + screen).Split("\nLocalBookPanel").Skip(1).ToArray();
        // The number of "duihao" marks is the split length minus one; here both books are marked.
        Assert.Equal(2, shows[0].Split("duihao").Length - 1);
        Assert.Contains("allSelect \"取消全选\"", shows[0]);
        Assert.DoesNotContain("duihao", shows[1]);
        Assert.Contains("allSelect \"全选\"", shows[1]);
    }

    [Fact]
    public void GuestDownloadsAndOpensADefaultBookThenDeletesIt()
    {
        using var app = new AppSession();
        app.Start();
        // OnClick_Back leaves the login screen without an account, so the shelf shown is the guest
        // shelf.
        string detail = app.Do("send Canvas/LoginUIState OnClick_Back", "click Canvas/HomePageState/bookTrackBt",
            "send \"Canvas/BookMainUIState/bookrackRoot/BookItem(Clone)\" OnClickOneBook", "show " + StoreSteps.Detail);
        string scan = app.Do("send " + StoreSteps.Detail + " Onclick_ConfirmBtn", "send " + StoreSteps.Detail + " Onclick_EnterBtn", "show Canvas");
        string panel = app.Do("send Canvas/ScanUIState Onclick_BackBtn", "click Canvas/BookMainUIState/deleteBtn", "show " + Panel + "/bookMyBookRoot");
        string screen = app.End("send \"" + Item + "\" OnClickOneBook", "send " + Panel + " BtnDelete", "show Canvas/BookMainUIState/bookrackRoot");
        Assert.Contains("bookTitle \"" + app.Book1().bookName + "\"", detail);
        Assert.Contains("  downBook [button]", detail);
        Assert.Contains("  ScanUIState", scan);
        // Two parts means exactly one tile in the panel: the book just downloaded.
        Assert.Equal(2, panel.Split("BookItem(Clone)").Length);
        Assert.Contains("downloadImage", StoreSteps.Item(screen, "作者：王建华"));
        Assert.False(File.Exists(Path.Combine(app.Persistent, "10001.u3d")));
        // After the delete, the default book's tile carries the download mark again. Its bundle
        // file and its local-list entry are both gone.
        Assert.DoesNotContain("10001", app.LocalList());
    }

    [Fact]
    public void AccountDeleteRemovesTheBookFromTheServerShelfAndThePhone()
    {
        using var app = new AppSession();
        app.Shelf("10001", "10002");
        app.Cache(("10001", app.Book1().bundle, app.Book1().bundleMd5));
        OpenPanel(app);
        app.End("send \"" + Item + "\" OnClickOneBook", "send " + Panel + " BtnDelete");
        lock (app.Server.Sync)
        {
            // The server's shelf is read under its lock and must hold only 10002 after the delete.
            Assert.Equal(new[] { "10002" }, app.Server.Shelves["20001"].Select(e => e.BookId));
        }
        Assert.False(File.Exists(Path.Combine(app.Persistent, "10001.u3d")));
        Assert.DoesNotContain("10001", app.LocalList());
    }
}
