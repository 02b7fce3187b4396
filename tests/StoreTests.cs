/*
 * Holds shared extension helpers plus the tests for home lists, store, search, book detail,
 * points, recharge, school codes and settings. The StoreSteps helpers drive an AppSession through
 * command strings and pull book names out of the printed screen text. They also seed the server
 * replacement's data under its Sync lock, or write files into the app's persistent folder, before
 * login. A test usually seeds state, calls LogIn, runs commands through Do, Steps or End, and
 * compares the printed screen and the server's records with the server's own book data.
 */
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using Backend;
using Xunit;

/// <summary>Helpers shared by the store and shelf tests.</summary>
static class StoreSteps
{
    /// <summary>
    /// OpenDetail appends a bracketed index to this path to pick one cloned book item from the
    /// store's recommended list.
    /// </summary>
    public const string Store = "Canvas/StoreUIState/bookRecommendedRoot/BookItem(Clone)";
    public const string Detail = "Canvas/BookDetailUIState";

    /// <summary>Starts the app and logs in with that phone.</summary>
    public static void LogIn(this AppSession app, string phone = "10000000001")
    {
        // The tests read the default phone's account as user 20001 and the phone 10000000002 as
        // user 20002, as the Points checks show.
        app.Start();
        app.Login(phone);
    }

    /// <summary>Runs the last commands, ends the app and returns all it printed from then on.</summary>
    public static string End(this AppSession app, params string[] commands)
    {
        // The commands' output comes first, followed by whatever Quit returns, so one string
        // covers everything up to the end of the session.
        return app.Do(commands) + app.Quit();
    }

    /// <summary>Goes to the store and opens the detail of its n-th book (the server's order).</summary>
    public static void OpenDetail(this AppSession app, int n = 1)
    {
        // The path is quoted because it contains "(Clone)" and brackets, and OnClickOneBook is
        // sent to the item directly rather than clicking it.
        app.Do("click Canvas/HomePageState/storeBtn", "send \"" + Store + "[" + n + "]\" OnClickOneBook");
    }

    public static string[] Names(string screen)
    {
        // The text of every bookName line is collected in screen order, so 'bookName "A"' followed
        // by 'bookName "B"' gives ["A", "B"].
        return Regex.Matches(screen, "bookName \"([^\"]+)\"").Select(m => m.Groups[1].Value).ToArray();
    }

    public static string[] Titles(this AppSession app, params string[] ids)
    {
        // Ids are mapped to names from the server's own data, so expected lists follow the seeded
        // catalogue instead of fixed titles.
        return ids.Select(id => app.Server.BookById(id).bookName).ToArray();
    }

    /// <summary>The last shown item (its children) holding that text.</summary>
    public static string Item(string screen, string text)
    {
        // Splitting at each "(Clone)" cuts the dump into chunks that each run from one clone's
        // name to the next, and Last takes the latest chunk holding the text, throwing when none
        // does.
        return screen.Split("(Clone)").Last(p => p.Contains(text));
    }

    public static Book Book1(this AppSession app)
    {
        return app.Server.BookById("10001");
    }

    /// <summary>Puts bundles on the phone as downloaded books with the bookMd5 the local list keeps.</summary>
    public static void Cache(this AppSession app, params (string id, byte[] bytes, string md5)[] books)
    {
        // Each bundle is written as <id>.u3d, and localbooklist.json is rewritten whole, so it
        // lists only the books given to this call, each with the md5 passed in.
        Directory.CreateDirectory(Path.Combine(app.Persistent, "JsonTest"));
        foreach (var b in books)
        {
            File.WriteAllBytes(Path.Combine(app.Persistent, b.id + ".u3d"), b.bytes);
        }
        File.WriteAllText(Path.Combine(app.Persistent, "JsonTest", "localbooklist.json"),
            "{\"bookList\":[" + string.Join(",", books.Select(b => "{\"bookId\":\"" + b.id + "\",\"bookMd5\":\"" + b.md5 + "\"}")) + "]}");
    }

    public static string LocalList(this AppSession app)
    {
        return File.ReadAllText(Path.Combine(app.Persistent, "JsonTest", "localbooklist.json"));
    }

    public static void Shelf(this AppSession app, params string[] ids)
    {
        lock (app.Server.Sync)
        {
            // This replaces user 20001's shelf with entries for exactly these ids, under the same
            // Sync lock the other helpers take around server data.
            app.Server.Shelves["20001"] = ids.Select(id => new ShelfEntry { BookId = id }).ToList();
        }
    }

    /// <summary>A form posted to the server replacement under /fyapp/, its reply.</summary>
    public static string Post(this AppSession app, string path, string form)
    {
        using var http = new HttpClient();
        var body = new StringContent(form, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded");
        return http.PostAsync("http://127.0.0.1:" + app.Server.Port + "/fyapp/" + path, body).Result.Content.ReadAsStringAsync().Result;
    }

    /// <summary>Every book gets a new cover address; the first new cover asked for is answered only once a
    /// later request comes, or after that many seconds. While it is held the app takes the next command
    /// after 30 s (15 s after the command and 15 s after the harness's sync).</summary>
    public static void HoldFirstCover(this AppSession app, int seconds)
    {
        // Every cover address gets "?v=2" appended, so each cover is a new address. The server's
        // Log callback then decides which request lines are held and which release the hold.
        var later = new ManualResetEventSlim();
        // held stays 0 until the first new cover is logged and is 1 from then on, so only one
        // request is ever held.
        int held = 0;
        lock (app.Server.Sync)
        {
            // The books are edited under Sync because Books is server data that the tests also
            // read under that lock.
            app.Server.Books.ForEach(b => b.bookImg += "?v=2");
        }
        app.Server.Log = line =>
        {
            // Interlocked.Exchange sets held and returns its old value in one step, so only the
            // first matching line sees 0 and waits, even if two lines are logged together.
            if (line.Contains("?v=2") && Interlocked.Exchange(ref held, 1) == 0)
            {
                // Wait returns after the timeout even if the event was never set, so 60 means the
                // held cover is answered within 60 s at most.
                later.Wait(seconds * 1000);
            }
            else if (Volatile.Read(ref held) == 1)
            {
                // Any other line logged once the hold has started, including further covers, sets
                // the event and releases the waiting request.
                later.Set();
            }
        };
    }

    public static int Points(this AppSession app, string userId = "20001")
    {
        lock (app.Server.Sync)
        {
            // Points are read under Sync, the lock the tests hold around every other server
            // record.
            return app.Server.AccountById(userId).points;
        }
    }
}

/// <summary>Job 4: home page lists, store and publisher lists, search.</summary>
public class HomeAndStoreTests
{
    [Fact]
    public void HomeListsNewestOnEntryAndHottestOnButtonInServerOrder()
    {
        using var app = new AppSession();
        app.LogIn();
        // The newest list is shown on entry, then the hot button is sent and the hottest list
        // shown, so both lists' names appear in one string with the newest first.
        string screen = app.End("show Canvas/HomePageState/newestBookRecommendedRoot",
            "send Canvas/HomePageState HotestButtonClick", "show Canvas/HomePageState/hotestBookRecommendedRoot");
        // The first seven ids are the newest list and the next seven the hottest, each in the
        // order the server returns them.
        Assert.Equal(app.Titles("10004", "10005", "10006", "10001", "10002", "10003", "10007",
            "10004", "10003", "10006", "10001", "10002", "10007", "10005"), StoreSteps.Names(screen));
    }

    [Fact]
    public void StoreButtonListsEveryBook()
    {
        using var app = new AppSession();
        app.LogIn();
        string screen = app.End("click Canvas/HomePageState/storeBtn", "show Canvas/StoreUIState/bookRecommendedRoot");
        // The store must show every server book, in the server's list order.
        Assert.Equal(app.Server.Books.Select(b => b.bookName), StoreSteps.Names(screen));
    }

    [Fact]
    public void PublisherTogglesHoldTheirBooks()
    {
        using var app = new AppSession();
        app.LogIn();
        string root = "Canvas/StoreUIState/bookPublisherRoot";
        // The index is 1-based, so Click(2) is the second publisher toggle, which maps to
        // publishers[1] below.
        string Click(int i) => "click \"" + root + "/Publisher(Clone)[" + i + "]\"";
        // The "|" entries split the run into three outputs. s[0] follows opening the publisher
        // tab, s[1] follows turning toggle 2 on, and s[2] follows turning toggle 2 off and toggles
        // 1 and 3 on.
        string[] s = app.Steps("click Canvas/HomePageState/storeBtn", "send Canvas/StoreUIState PulisherBookClick", "wait 0.2", "show " + root, "|",
            Click(2), "show " + root, "|", Click(2), Click(1), Click(3), "show " + root);
        // Each output is cut to its last bookPublisherRoot dump and split at each
        // "Publisher(Clone) [", so every piece starts with a state such as "off]" and holds that
        // publisher's children. Skip(1) drops the text before the first toggle.
        string[][] steps = s.Select(step => step.Substring(step.LastIndexOf("bookPublisherRoot")).Split("Publisher(Clone) [").Skip(1).ToArray()).ToArray();
        // Publisher names are read from the last output's pubText lines in screen order, so
        // publishers[i] belongs to toggle i+1.
        string[] publishers = steps[2].Select(g => Regex.Match(g, "pubText \"(.+)\"").Groups[1].Value).ToArray();
        string[] Books(int i) => app.Server.Books.Where(b => b.bookPublish == publishers[i]).Select(b => b.bookName).ToArray();
        // Both sides are sorted, so only which publishers appear counts, and each distinct
        // bookPublish in the server's data must have one toggle.
        Assert.Equal(app.Server.Books.Select(b => b.bookPublish).Distinct().OrderBy(p => p), publishers.OrderBy(p => p));
        Assert.All(steps[0], g => Assert.StartsWith("off]", g));
        // All toggles start off, so no book names show in the publisher area.
        Assert.Empty(StoreSteps.Names(s[0].Substring(s[0].LastIndexOf("bookPublisherRoot"))));
        // After one click on toggle 2, the names shown must be exactly the books of publishers[1].
        Assert.Equal(Books(1), StoreSteps.Names(s[1].Substring(s[1].LastIndexOf("bookPublisherRoot"))));
        // Toggle 2 was clicked twice, so it lists nothing, while toggles 1 and 3 each list their
        // own books.
        Assert.Empty(StoreSteps.Names(steps[2][1]));
        Assert.Equal(Books(0), StoreSteps.Names(steps[2][0]));
        Assert.Equal(Books(2), StoreSteps.Names(steps[2][2]));
    }

    [Fact]
    public void StoreCoversStoppedByLeavingLoadOnReturn()
    {
        using var app = new AppSession();
        app.LogIn();
        // The first new cover request is held for up to 60 s. Leaving the store and coming back
        // must then load covers afresh rather than stay on the held load.
        app.HoldFirstCover(60);
        app.Do("click Canvas/HomePageState/storeBtn");
        string screen = app.End("click Canvas/StoreUIState/bookrackBtn", "click Canvas/BookMainUIState/storeBtn",
            "show Canvas/StoreUIState/bookRecommendedRoot");
        // Seven is the number of distinct book ids in the home lists above, and the store lists
        // every book, so each item must end with a loaded sprite and no loading picture.
        Assert.Equal(7, Regex.Matches(screen, "bookImg sprite=").Count);
        Assert.DoesNotContain("loadingPic", screen);
    }

    [Fact]
    public void SearchListsMatchesAndAResultOpensItsDetail()
    {
        using var app = new AppSession();
        app.LogIn();
        // The query is typed into the search input and the search is sent, then the second
        // result's detail is opened.
        string screen = app.End("click Canvas/HomePageState/storeBtn", "send Canvas/StoreUIState Change_Search",
            "type Canvas/SearchUIState/SearchInput 智书", "send Canvas/SearchUIState Onclick_SearchBook",
            "show Canvas/SearchUIState/bookSearchRoot", "send \"Canvas/SearchUIState/bookSearchRoot/BookItem(Clone)[2]\" OnClickOneBook",
            "show Canvas/BookDetailUIState/bookTitle");
        // Three books match the query, and BookItem(Clone)[2] is the second of them, so the detail
        // title must be that book's name.
        Assert.Equal(app.Titles("10001", "10002", "10007"), StoreSteps.Names(screen));
        Assert.Contains("bookTitle \"高中生物·细胞的结构\"", screen);
    }

    [Fact]
    public void SearchWithoutMatchShowsNoResultImage()
    {
        using var app = new AppSession();
        app.LogIn();
        string before = app.Do("click Canvas/HomePageState/storeBtn", "send Canvas/StoreUIState Change_Search", "show Canvas/SearchUIState");
        string screen = app.End("type Canvas/SearchUIState/SearchInput 量子力学", "send Canvas/SearchUIState Onclick_SearchBook", "show Canvas/SearchUIState");
        // resultImg is absent from the search screen until a search finds nothing.
        Assert.DoesNotContain("resultImg", before);
        Assert.Contains("  resultImg", screen);
        Assert.DoesNotContain("BookItem", screen);
    }
}

/// <summary>Job 5: the book detail page, and the server's buying rules it rests on.</summary>
public class BookDetailTests
{
    [Fact]
    public void TabsLoadTheirTextIntoTheWebViewUntilThePageIsLeft()
    {
        using var app = new AppSession();
        app.LogIn();
        app.OpenDetail();
        // The queue collects every request line the server logs from this point on, that is, after
        // the detail page has opened.
        var asked = new System.Collections.Concurrent.ConcurrentQueue<string>();
        app.Server.Log = asked.Enqueue;
        // The run shows the view, then after each of Course, Author and Content, then clicks
        // Content again and shows the page's toggles, and finally cancels and shows the view once
        // more.
        string screen = app.End("show WebView", "click " + StoreSteps.Detail + "/Course", "show WebView", "click " + StoreSteps.Detail + "/Author",
            "show WebView", "click " + StoreSteps.Detail + "/Content", "show WebView", "click " + StoreSteps.Detail + "/Content", "show " + StoreSteps.Detail,
            "send " + StoreSteps.Detail + " Onclick_CancelBtn", "show WebView");
        // Five "show WebView" commands give exactly five lines that start with WebView.
        string[] views = screen.Split('\n').Where(l => l.StartsWith("WebView")).ToArray();
        Assert.Equal(5, views.Length);
        // Content is the default tab, so the first view and the one after switching back to
        // Content carry the same intro text, while Course and Author load their own texts.
        Assert.Matches("^WebView WebView\\(\"内容简介[^\"]*\"\\)$", views[0]);
        Assert.Matches("^WebView WebView\\(\"课程大纲[^\"]*\"\\)$", views[1]);
        Assert.Matches("^WebView WebView\\(\"作者简介[^\"]*\"\\)$", views[2]);
        Assert.Matches("^WebView WebView\\(\"内容简介[^\"]*\"\\)$", views[3]);
        Assert.Contains("Content [on]\n  Course [off]\n  Author [off]", screen);
        // Substring(7) skips the node name "WebView", so the check fails only if a loaded
        // "WebView(" call is still there after leaving the page.
        Assert.DoesNotContain("WebView(", views[4].Substring(7));
        Assert.DoesNotContain("ERROR", screen);
        // None of the requests logged after the page opened may be queryBookCollect.
        Assert.DoesNotContain(asked, l => l.Contains("queryBookCollect"));
    }

    [Fact]
    public void FavouriteToggleSetsAndClearsTheServerFavourite()
    {
        using var app = new AppSession();
        app.LogIn();
        app.OpenDetail();
        // The toggle is clicked and OnCollectToggleClick sent to set the favourite, and the same
        // pair sent again must clear it.
        app.Do("click " + StoreSteps.Detail + "/collectToggle", "send " + StoreSteps.Detail + " OnCollectToggleClick");
        lock (app.Server.Sync)
        {
            Assert.Equal(new[] { "10001" }, app.Server.Favourites["20001"]);
        }
        app.Do("click " + StoreSteps.Detail + "/collectToggle", "send " + StoreSteps.Detail + " OnCollectToggleClick");
        lock (app.Server.Sync)
        {
            Assert.Empty(app.Server.Favourites["20001"]);
        }
    }

    [Fact]
    public void BuyWithPointsShowsTotalChargesAndOffersDownload()
    {
        using var app = new AppSession();
        app.LogIn();
        app.OpenDetail();
        // The "|" entries give three outputs: the page before buying, the buy panel after
        // OnBuyButtonClick, and the page after confirming the purchase.
        string[] s = app.Steps("show " + StoreSteps.Detail, "|", "send " + StoreSteps.Detail + " OnBuyButtonClick", "show " + StoreSteps.Detail + "/buyPanel", "|",
            "send " + StoreSteps.Detail + " Onclick_BookBuyBtn", "show " + StoreSteps.Detail);
        Assert.DoesNotContain("buyPanel", s[0]);
        // The panel shows the account's 500 points and the book's price of 30, so after buying
        // Points() is 500 - 30 = 470.
        Assert.Contains("buyPanel\n  buyBookText \"您确定要购买《初中物理·电与磁AR实验》吗？\"\n  totalPointText \"500积分\"\n  needPointText \"价格：30积分\"", s[1]);
        Assert.DoesNotContain("buyPanel", s[2]);
        Assert.DoesNotContain("totalPointText", s[2]);
        Assert.Contains("downBook [button]", s[2]);
        Assert.Equal(470, app.Points());
        lock (app.Server.Sync)
        {
            // Exactly one purchase is stored for user 20001, and it is for book 10001.
            Assert.Equal("10001", app.Server.Purchases.Single(p => p.UserId == "20001").BookId);
        }
    }

    [Fact]
    public void TooFewPointsOpensTheRechargePageWithTheServerTip()
    {
        using var app = new AppSession();
        // User 20002 has 5 points, too few for this book, and after the refusal those points are
        // unchanged.
        app.LogIn("10000000002");
        app.OpenDetail();
        string screen = app.End("send " + StoreSteps.Detail + " Onclick_BookBuyBtn", "show Canvas");
        Assert.Contains("  RechargepagePanel", screen);
        Assert.Contains("infoText \"积分不足，请先充值\"", screen);
        Assert.Equal(5, app.Points("20002"));
    }

    [Fact]
    public void DownloadSavesTheBundleAndItsUrlMd5ThenOffersEnter()
    {
        using var app = new AppSession();
        // The book is bought through the server before login, so the detail page offers download
        // instead of buy.
        app.Post("buyBook.do", "userId=20001&bookId=10001");
        app.LogIn();
        app.OpenDetail();
        string screen = app.End("send " + StoreSteps.Detail + " Onclick_ConfirmBtn", "show " + StoreSteps.Detail);
        Assert.Contains("enterBook [button]", screen);
        Assert.DoesNotContain("downBook", screen);
        // The saved file must equal the server's bundle bytes, and the local list must hold the
        // server's bundleMd5 for the book.
        Assert.Equal(app.Book1().bundle, File.ReadAllBytes(Path.Combine(app.Persistent, "10001.u3d")));
        Assert.Contains("\"bookMd5\":\"" + app.Book1().bundleMd5 + "\"", app.LocalList());
    }

    [Fact]
    public void CachedBookWithOtherMd5OffersUpdateWhichReplacesIt()
    {
        using var app = new AppSession();
        app.Post("buyBook.do", "userId=20001&bookId=10001");
        // The cached bytes and md5 differ from the server's, so the page offers updateBook, and
        // updating must replace both the file and the list entry.
        app.Cache(("10001", new byte[] { 1, 2, 3 }, new string('0', 32)));
        app.LogIn();
        app.OpenDetail();
        string screen = app.End("show " + StoreSteps.Detail + "/updateBook", "send " + StoreSteps.Detail + " Onclick_UpdateBtn", "show " + StoreSteps.Detail);
        Assert.Contains("updateBook [button]", screen);
        Assert.Contains("enterBook [button]", screen);
        Assert.Equal(app.Book1().bundle, File.ReadAllBytes(Path.Combine(app.Persistent, "10001.u3d")));
        Assert.Contains("\"bookMd5\":\"" + app.Book1().bundleMd5 + "\"", app.LocalList());
    }

    [Fact]
    public void EnterLoadsTheDataSetAndShowsTheScanScreen()
    {
        using var app = new AppSession();
        app.Post("buyBook.do", "userId=20001&bookId=10001");
        // The cached bundle and md5 equal the server's, so the page offers enter straight away.
        app.Cache(("10001", app.Book1().bundle, app.Book1().bundleMd5));
        app.LogIn();
        app.OpenDetail();
        string screen = app.End("send " + StoreSteps.Detail + " Onclick_EnterBtn", "show Canvas/ScanUIState", "show ARManager/ImageTargets");
        Assert.Contains("bookTitle \"初中物理·电与磁AR实验\"", screen);
        // After entering, ARManager's ImageTargets must hold the Circuit target from the loaded
        // data set.
        Assert.Contains("Circuit ImageTarget(Circuit)", screen);
    }

    [Fact]
    public void ServerBuyRefusesTooFewPointsWith201AndNeverChargesTwice()
    {
        using var app = new AppSession();
        // User 20002, with 5 points, cannot afford 10004 and gets errCode 201. User 20001 buys it
        // twice and both replies report success, but only one purchase is stored: 500 - 15 = 485.
        Assert.Contains("\"errCode\":\"201\"", app.Post("buyBook.do", "userId=20002&bookId=10004"));
        Assert.Contains("\"bizSucc\":true", app.Post("buyBook.do", "userId=20001&bookId=10004"));
        Assert.Contains("\"bizSucc\":true", app.Post("buyBook.do", "userId=20001&bookId=10004"));
        Assert.Equal(5, app.Points("20002"));
        Assert.Equal(485, app.Points());
        lock (app.Server.Sync)
        {
            Assert.Single(app.Server.Purchases);
        }
    }
}

/// <summary>Job 6: points, recharge, records and the personal lists, and the server's order rules.</summary>
public class PointsTests
{
    /// <summary>
    /// Logs in, opens the personal centre, presses the named button there, then runs the commands
    /// and ends the session, returning all printed text.
    /// </summary>
    static string Centre(AppSession app, string button, params string[] commands)
    {
        app.LogIn();
        app.Do("click Canvas/HomePageState/perCenterBtn", "click Canvas/PersonalCenterState/" + button);
        return app.End(commands);
    }

    [Fact]
    public void RechargeOptionsShowTheServerPointConfigs()
    {
        using var app = new AppSession();
        string screen = Centre(app, "rechargeButton", "show Canvas/RechargepagePanel");
        // Recharge1 is on by default, and each option's text comes from the server's point
        // configs.
        Assert.Matches("Recharge1 \\[on\\]\\s+infoText \"1元10积分\"", screen);
        Assert.Matches("Recharge2 \\[off\\]\\s+infoText \"6元60积分\"", screen);
        Assert.Matches("Recharge3 \\[off\\]\\s+infoText \"30元300积分\"", screen);
        Assert.Matches("Recharge4 \\[off\\]\\s+infoText \"68元680积分\"", screen);
    }

    [Fact]
    public void RechargeSendsTheChosenOrderAndLeavesPointsUnchanged()
    {
        using var app = new AppSession();
        string screen = Centre(app, "rechargeButton", "click Canvas/RechargepagePanel/Recharge3", "click Canvas/RechargepagePanel/Recharge1",
            "show Canvas/RechargepagePanel", "click Canvas/RechargepagePanel/reChargeBtn");
        // Clicking option 3 and then option 1 leaves only option 1 on, so the toggles act as a
        // single choice.
        Assert.Matches("Recharge1 \\[on\\][^\\[]+Recharge2 \\[off\\][^\\[]+Recharge3 \\[off\\]", screen);
        // The text printed when recharging must carry fee 100 for the first option.
        Assert.Contains(", fee 100, ", screen);
        lock (app.Server.Sync)
        {
            Order order = app.Server.Orders.Single();
            // The order holds the user, the first option's point config id and its 10 points.
            // Points stay at 500 because nothing pays the order here.
            Assert.Equal(("20001", "161820190522000001", 10), (order.UserId, order.PointId, order.Point));
        }
        Assert.Equal(500, app.Points());
    }

    [Fact]
    public void RechargeRecordsListAPaidOrder()
    {
        using var app = new AppSession();
        // getOrderId creates an order whose id is read from the JSON reply, and a callback with
        // status 0 pays it, so the records list one 300-point entry from option 3.
        string id = Regex.Match(app.Post("order/getOrderId.do", "userId=20001&pointId=161820190522000003&payChannel=22"), "\"orderId\":\"(\\d+)\"").Groups[1].Value;
        app.Post("order/appCallBack.do", "orderId=" + id + "&status=0");
        string screen = Centre(app, "myChargePayBtn", "show Canvas/MyRechargeUIState");
        Assert.Matches("pointText \"积分充值\\+300\"\\s+timeText \"\\d{4}-\\d\\d-\\d\\d [\\d:]{8}\"\\s+feeText \"-30元\"\\s+channelText \"微信支付\"", screen);
    }

    [Fact]
    public void PurchaseRecordsListAPurchase()
    {
        using var app = new AppSession();
        app.Post("buyBook.do", "userId=20001&bookId=10004");
        string screen = Centre(app, "myChargeBuyBtn", "show Canvas/MyBuyUIState");
        // Buying 10004 shows as a single record that costs 15 points.
        Assert.Matches("bookName \"兑换-小学科学·太阳系探秘\"\\s+point \"积分-15\"", screen);
    }

    [Fact]
    public void PersonalCentreShowsTheAccountPoints()
    {
        using var app = new AppSession();
        app.LogIn();
        string screen = app.End("click Canvas/HomePageState/perCenterBtn", "show Canvas/PersonalCenterState");
        Assert.Contains("sumPoint \"积分：500\"", screen);
        // The phone 10000000001 is shown masked, keeping only its first three and last four
        // digits.
        Assert.Contains("userNameText \"100****0001\"", screen);
    }

    [Fact]
    public void MyViewListsRecentlyViewedAndFavouriteBooks()
    {
        using var app = new AppSession();
        lock (app.Server.Sync)
        {
            // Recent reading and favourites are seeded before login, so the lists show them on
            // first opening.
            app.Server.RecentReading["20001"] = new() { "10002", "10003" };
            app.Server.Favourites["20001"] = new() { "10004" };
        }
        // The run shows the favourite list, opens the favourite's detail, clears the favourite
        // there, cancels back, and shows the favourite list again.
        string screen = Centre(app, "myViewBtn", "send Canvas/MyViewUIState CollectButtonClick", "show Canvas/MyViewUIState",
            "send \"Canvas/MyViewUIState/bookCollectRoot/BookItem(Clone)\" OnClickOneBook", "show WebView", "click " + StoreSteps.Detail + "/collectToggle",
            "send " + StoreSteps.Detail + " OnCollectToggleClick", "send " + StoreSteps.Detail + " Onclick_CancelBtn", "show Canvas/MyViewUIState/bookCollectRoot");
        // The text is cut from its last bookRecommendedRoot. lists[0] is the recent list, lists[1]
        // the favourite list before the detail opened, and lists[2] the favourite list after
        // coming back.
        string[] lists = screen.Substring(screen.LastIndexOf("bookRecommendedRoot")).Split("bookCollectRoot");
        Assert.Equal(app.Titles("10002", "10003"), StoreSteps.Names(lists[0]));
        // Splitting at the WebView line keeps the favourite names apart from the web view shown
        // after them.
        Assert.Equal(app.Titles("10004"), StoreSteps.Names(lists[1].Split("\nWebView")[0]));
        Assert.Matches("\nWebView WebView\\(\"内容简介[^\"]+\"\\)\n", screen);
        Assert.Empty(StoreSteps.Names(lists[2]));
    }

    [Fact]
    public void RecentCoversStoppedByLeavingLoadOnReturn()
    {
        using var app = new AppSession();
        lock (app.Server.Sync)
        {
            app.Server.RecentReading["20001"] = new() { "10002", "10003" };
        }
        app.LogIn();
        // 35 s is longer than the 30 s the app waits while a cover is held, so the back click is
        // taken while the first cover is still held, and the later requests then release it.
        app.HoldFirstCover(35);
        app.Do("click Canvas/HomePageState/perCenterBtn", "click Canvas/PersonalCenterState/myViewBtn");
        string screen = app.End("click Canvas/MyViewUIState/backButton", "click Canvas/PersonalCenterState/myViewBtn",
            "show Canvas/MyViewUIState/bookRecommendedRoot");
        // Both recent books must end with loaded covers after coming back.
        Assert.Equal(2, Regex.Matches(screen, "bookImg sprite=").Count);
        Assert.DoesNotContain("loadingPic", screen);
    }

    [Fact]
    public void ServerCallBackPaysOnlyOnStatusZeroAndOnlyOnce()
    {
        using var app = new AppSession();
        string id = Regex.Match(app.Post("order/getOrderId.do", "userId=20001&pointId=161820190522000002&payChannel=22"), "\"orderId\":\"(\\d+)\"").Groups[1].Value;
        // Statuses -2 and -1 leave the order unpaid at 500 points. The first status 0 adds option
        // 2's 60 points (500 + 60 = 560), and the repeat adds nothing.
        app.Post("order/appCallBack.do", "orderId=" + id + "&status=-2");
        app.Post("order/appCallBack.do", "orderId=" + id + "&status=-1");
        Assert.Equal(500, app.Points());
        lock (app.Server.Sync)
        {
            Assert.False(app.Server.Orders.Single().Paid);
        }
        app.Post("order/appCallBack.do", "orderId=" + id + "&status=0");
        app.Post("order/appCallBack.do", "orderId=" + id + "&status=0");
        Assert.Equal(560, app.Points());
        lock (app.Server.Sync)
        {
            Assert.True(app.Server.Orders.Single().Paid);
        }
    }
}

/// <summary>Job 7: school books by code, feedback, about and settings.</summary>
public class SchoolAndSettingsTests
{
    /// <summary>
    /// Logs in, opens the school books from the store, and shows the activation panel.
    /// </summary>
    static void ActivateScreen(AppSession app)
    {
        app.LogIn();
        app.Do("click Canvas/HomePageState/storeBtn", "send Canvas/StoreUIState Onclick_SchoolBook",
            "click Canvas/SchoolDistrictUIState/showActivePanelBt");
    }

    [Fact]
    public void CodeActivatesABookThatTheSchoolListShows()
    {
        using var app = new AppSession();
        ActivateScreen(app);
        // Code ZS10004A belongs to book 10004. After activation the school list must show that
        // book and the activation panel must no longer show its button.
        string screen = app.End("type Canvas/ActiveBookUIState/cdkInput ZS10004A", "click Canvas/ActiveBookUIState/activeBookBt",
            "show Canvas/SchoolDistrictUIState/bookRecommendedRoot", "show Canvas/ActiveBookUIState");
        Assert.Equal(app.Titles("10004"), StoreSteps.Names(screen));
        Assert.DoesNotContain("activeBookBt", screen);
        lock (app.Server.Sync)
        {
            // Exactly one activation must be stored, holding this code, user and book.
            Assert.Equal(("ZS10004A", "20001", "10004"), app.Server.CdkActivations.Select(c => (c.Cdk, c.UserId, c.BookId)).Single());
        }
    }

    [Fact]
    public void EmptyAndWrongCodesAreRefusedWithTips()
    {
        using var app = new AppSession();
        ActivateScreen(app);
        string screen = app.End("click Canvas/ActiveBookUIState/activeBookBt", "type Canvas/ActiveBookUIState/cdkInput ZS99999X",
            "click Canvas/ActiveBookUIState/activeBookBt", "show Canvas/TipsPnael");
        // The tips appear in order, first for the empty code and then for the invalid one, and no
        // activation is stored.
        Assert.Matches("infoText \"请输入你的兑换码！\"\\s+Tip\\(Clone\\)\\s+infoText \"兑换码无效\"", screen);
        lock (app.Server.Sync)
        {
            Assert.Empty(app.Server.CdkActivations);
        }
    }

    [Fact]
    public void CodeForABookTheShelfRefusesShowsTheServerErrorAndStays()
    {
        using var app = new AppSession();
        lock (app.Server.Sync)
        {
            // This code points at book 99999, which the server's books do not include, so
            // activation returns the server's error and the panel stays open.
            app.Server.Cdks.Add(new Cdk { cdk = "ZS99999A", bookId = "99999" });
        }
        ActivateScreen(app);
        string screen = app.End("type Canvas/ActiveBookUIState/cdkInput ZS99999A", "click Canvas/ActiveBookUIState/activeBookBt",
            "show Canvas/TipsPnael", "show Canvas/ActiveBookUIState");
        Assert.Contains("infoText \"图书不存在\"", screen);
        Assert.DoesNotContain("激活成功", screen);
        Assert.Contains("activeBookBt [button]", screen);
    }

    [Fact]
    public void FeedbackRefusesEmptyQuestionAndBadPhoneThenReachesTheServer()
    {
        using var app = new AppSession();
        app.LogIn();
        string f = "Canvas/FeedbackUIState/";
        app.Do("click Canvas/HomePageState/perCenterBtn", "click Canvas/PersonalCenterState/feedbackButton");
        // Submit is pressed three times: with an empty question, with a 7-digit phone, and with an
        // 11-digit phone. Only the last submit is stored.
        string screen = app.End("click " + f + "submitButton", "type " + f + "qTextInut 模型加载很慢", "type " + f + "phoneNumInput 1380000",
            "click " + f + "submitButton", "type " + f + "phoneNumInput 13800000000", "click " + f + "submitButton", "show Canvas/TipsPnael");
        Assert.Matches("\"请输入你的问题！\"\\s+Tip\\(Clone\\)\\s+infoText \"请输入正确的手机号！\"\\s+Tip\\(Clone\\)\\s+infoText \"提交成功！\"", screen);
        lock (app.Server.Sync)
        {
            Assert.Equal(("20001", "13800000000", "模型加载很慢"), app.Server.Feedbacks.Select(x => (x.UserId, x.Phone, x.Content)).Single());
        }
    }

    [Fact]
    public void AboutShowsThisAndTheServersLatestVersion()
    {
        using var app = new AppSession();
        app.LogIn();
        lock (app.Server.Sync)
        {
            // This is set after login, and the about page must show it next to the app's own
            // 1.0.0.
            app.Server.LatestVersion.versionNum = "1.2.0";
        }
        string screen = app.End("click Canvas/HomePageState/perCenterBtn", "click Canvas/PersonalCenterState/aboutBtn",
            "show Canvas/OrangeIntroUIState/versionText");
        Assert.Contains("versionText \"当前版本号:1.0.0\\n\\n最新版本号:1.2.0\"", screen);
    }

    [Fact]
    public void MobileDataToggleIsKeptAcrossARestart()
    {
        using var app = new AppSession();
        app.LogIn();
        string[] open = { "click Canvas/HomePageState/perCenterBtn", "click Canvas/PersonalCenterState/AppSettingBtn" };
        app.Do(open);
        app.Do("click Canvas/APPSettingUIState/mobileNetworkToggle");
        // Quit and Start run on the same session, and the toggle turned on before the restart must
        // still be on afterwards.
        app.Quit();
        app.Start();
        string screen = app.End(open.Append("show Canvas/APPSettingUIState/mobileNetworkToggle").ToArray());
        Assert.Contains("mobileNetworkToggle [on]", screen);
    }
}
