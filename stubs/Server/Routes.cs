// Stand-in for the app's backend server: the endpoints the scripts call (all run under Sync).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Backend
{
    public partial class BackendServer
    {
        /// <summary>The statistics endpoints under /app/ (DataStatisticsManager).</summary>
        public static readonly string[] StatisticsEndpoints =
        {
            "searchRecord", "userAppRecord", "systemRecord", "appUse", "appQuit", "seeProtocols", "smsLog",
            "bookUse", "userLoginLog", "functions", "bookDownLog", "bookDownInterface", "bookDownSpeed",
            "bookDownFail", "modelUse", "functionsPoint",
        };

        private Reply Route(string path, Dictionary<string, string> f)
        {
            if (path.StartsWith("/fyapp/userInfo/"))
            {
                return UserInfo(path.Substring("/fyapp/userInfo/".Length));
            }
            if (path.StartsWith("/book/") && path.EndsWith(".u3d"))
            {
                string md5 = path.Substring(6, path.Length - 6 - 4);
                Book b = Books.FirstOrDefault(x => x.bundle != null && x.bundleMd5 == md5);
                return b == null ? NotFound() : Bytes(b.bundle, "application/octet-stream");
            }
            if (Books.Any(b => new Uri(b.bookImg).AbsolutePath == path))
            {
                return Bytes(CoverPng, "image/png");
            }
            if (path.StartsWith("/app/") && path.EndsWith(".do"))
            {
                string name = path.Substring(5, path.Length - 5 - 3);
                if (name == "scanLogin")
                {
                    return ScanLogin(f);
                }
                if (StatisticsEndpoints.Contains(name))
                {
                    Statistics.Add(new StatRecord { Endpoint = name, Fields = f });
                    return Ok(null);
                }
                return NotFound();
            }
            switch (path)
            {
                case "/fyapp/login.do": return Login(f);
                case "/fyapp/weChatLogin.do": return WeChatLogin(f);
                case "/fyapp/register.do": return Register(f);
                case "/fyapp/updatePsw.do": return UpdatePsw(f);
                case "/fyapp/bindPhone.do": return BindPhone(f);
                case "/fyapp/updateVersion.do": return UpdateVersion(f);
                case "/fyapp/recommendBook.do": return RecommendBook(f);
                case "/fyapp/queryBookLatest.do":
                    return OkList(Books.OrderByDescending(b => b.publishDate, StringComparer.Ordinal).Select(BookJson).ToList());
                case "/fyapp/queryBookHeat.do":
                    return OkList(Books.OrderByDescending(b => int.Parse(b.heat)).Select(BookJson).ToList());
                case "/fyapp/publishBook.do": return PublishBook();
                case "/fyapp/queryBook.do": return QueryBook(f);
                case "/fyapp/bookInfo.do": return BookInfo(f);
                case "/fyapp/bookShelf.do": return BookShelf(f);
                case "/fyapp/addBookShelf.do": return AddBookShelf(f);
                case "/fyapp/delBookShelf.do": return DelBookShelf(f);
                case "/fyapp/download.do": return DownloadBook(f);
                case "/fyapp/recentReading.do": return UserBooks(f, RecentReading);
                case "/fyapp/queryBookCollect": return UserBooks(f, Favourites);
                case "/fyapp/collectBook": return CollectBook(f);
                case "/fyapp/buyBook.do": return BuyBook(f);
                case "/fyapp/selectAllPointConfigs.do":
                    return OkList(PointConfigs.Select(p => new Dictionary<string, object> { { "pointId", p.pointId }, { "point", p.point }, { "price", p.price } }).ToList());
                case "/fyapp/order/getOrderId.do": return GetOrderId(f);
                case "/fyapp/order/appCallBack.do": return AppCallBack(f);
                case "/fyapp/order/queryOrderByUserId.do": return QueryOrders(f);
                case "/fyapp/bookBuyRecordList": return BuyRecords(f);
                case "/fyapp/saveFeedback.do":
                    Feedbacks.Add(new Feedback { UserId = Field(f, "userId"), Phone = Field(f, "phone"), Content = Field(f, "content"), Time = DateTime.Now });
                    return Ok(null);
                case "/fyapp/activityBook": return ActivityBook(f);
                case "/fyapp/queryBookWithCDK": return BooksWithCdk(f);
                case "/fyapp/bookChapter.do": return BookChapter(f);
            }
            return NotFound();
        }

        private static Dictionary<string, object> AccountJson(Account a)
        {
            return new Dictionary<string, object>
            {
                { "usrId", a.userId }, { "cell", a.cell ?? "" }, { "userName", a.userName ?? "" }, { "headUrl", a.headUrl ?? "" },
            };
        }

        private static string Time(DateTime t)
        {
            return t.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        // ---- accounts ----

        private Reply Login(Dictionary<string, string> f)
        {
            string cell = Field(f, "cell");
            if (cell == "")
            {
                return Fail("100", "手机号不能为空");
            }
            Account a = AccountByCell(cell) ?? NewAccount(cell, cell);
            return Ok(AccountJson(a));
        }

        private Reply WeChatLogin(Dictionary<string, string> f)
        {
            string openId = Field(f, "openId");
            if (openId == "")
            {
                return Fail("100", "openId不能为空");
            }
            Account a = AccountByOpenId(openId);
            if (a == null)
            {
                a = NewAccount(null, openId);
                a.openId = openId;
            }
            if (Field(f, "userName") != "")
            {
                a.userName = Field(f, "userName");
            }
            a.headUrl = Field(f, "headUrl");
            a.province = Field(f, "province");
            a.city = Field(f, "city");
            a.area = Field(f, "area");
            return Ok(AccountJson(a));
        }

        private Reply Register(Dictionary<string, string> f)
        {
            string cell = Field(f, "cell");
            if (cell == "")
            {
                return Fail("100", "手机号不能为空");
            }
            Account a = AccountByCell(cell);
            if (a != null && !string.IsNullOrEmpty(a.psw))
            {
                return Fail("102", "该手机号已注册");
            }
            a = a ?? NewAccount(cell, cell);
            if (Field(f, "userName") != "")
            {
                a.userName = Field(f, "userName");
            }
            a.psw = Field(f, "psw");
            return Ok(AccountJson(a));
        }

        private Reply UpdatePsw(Dictionary<string, string> f)
        {
            Account a = AccountByCell(Field(f, "cell"));
            if (a == null)
            {
                return Fail("101", "用户不存在");
            }
            a.psw = Field(f, "psw");
            return Ok(AccountJson(a));
        }

        private Reply BindPhone(Dictionary<string, string> f)
        {
            Account a = AccountById(Field(f, "userId"));
            if (a == null)
            {
                return Fail("101", "用户不存在");
            }
            if (Field(f, "cell") == "")
            {
                return Fail("100", "手机号不能为空");
            }
            a.cell = Field(f, "cell");
            return Ok(AccountJson(a));
        }

        private Reply UserInfo(string userId)
        {
            Account a = AccountById(userId);
            if (a == null)
            {
                return Fail("101", "用户不存在");
            }
            Dictionary<string, object> obj = AccountJson(a);
            obj["sumPoint"] = a.points;
            return Ok(obj);
        }

        private Reply UpdateVersion(Dictionary<string, string> f)
        {
            bool needUpdate = CompareVersions(Field(f, "version"), LatestVersion.versionNum) < 0;
            return Ok(new Dictionary<string, object>
            {
                { "needUpdate", needUpdate }, { "versionNum", LatestVersion.versionNum }, { "downloadUrl", LatestVersion.downloadUrl },
            });
        }

        /// <summary>Dotted versions compared part by part as numbers ("1.0.9" &lt; "1.0.10").</summary>
        public static int CompareVersions(string a, string b)
        {
            string[] x = a.Split('.');
            string[] y = b.Split('.');
            for (int i = 0; i < Math.Max(x.Length, y.Length); i++)
            {
                int p, q;
                int.TryParse(i < x.Length ? x[i] : "0", out p);
                int.TryParse(i < y.Length ? y[i] : "0", out q);
                if (p != q)
                {
                    return p.CompareTo(q);
                }
            }
            return 0;
        }

        private Reply ScanLogin(Dictionary<string, string> f)
        {
            string sid = Field(f, "sid");
            if (sid == "" || ScanLoginSids.ContainsKey(sid))
            {
                return Json(new Dictionary<string, object> { { "code", "0" } });
            }
            ScanLoginSids[sid] = Field(f, "username");
            return Json(new Dictionary<string, object> { { "code", "1" } });
        }

        // ---- store ----

        private Reply RecommendBook(Dictionary<string, string> f)
        {
            int pageNo, pageSize;
            if (!int.TryParse(Field(f, "pageNo"), out pageNo) || pageNo < 1)
            {
                pageNo = 1;
            }
            if (!int.TryParse(Field(f, "pageSize"), out pageSize) || pageSize < 1)
            {
                pageSize = 10;
            }
            return OkList(Books.Skip((pageNo - 1) * pageSize).Take(pageSize).Select(BookJson).ToList());
        }

        private Reply PublishBook()
        {
            var obj = new Dictionary<string, object>();
            foreach (var g in Books.GroupBy(b => b.bookPublish ?? ""))
            {
                obj[g.Key] = g.Select(BookJson).ToList();
            }
            return Ok(obj);
        }

        private Reply QueryBook(Dictionary<string, string> f)
        {
            string v = Field(f, "searchValue").Trim();
            if (v == "")
            {
                return OkList(new List<object>());
            }
            StringComparison c = StringComparison.OrdinalIgnoreCase;
            return OkList(Books.Where(b => b.bookName.Contains(v, c) || b.author.Contains(v, c) || b.bookPublish.Contains(v, c))
                .Select(BookJson).ToList());
        }

        private Reply BookInfo(Dictionary<string, string> f)
        {
            Book b = BookById(Field(f, "bookId"));
            if (b == null)
            {
                return Fail("103", "图书不存在");
            }
            string userId = Field(f, "userId");
            Dictionary<string, object> obj = BookJson(b);
            obj["buy"] = Owns(userId, b.bookId) || (userId == "" && b.visitor);
            obj["collect"] = Favourites.ContainsKey(userId) && Favourites[userId].Contains(b.bookId);
            if (AccountById(userId) != null)
            {
                List<string> recent = ListOf(RecentReading, userId);
                recent.Remove(b.bookId);
                recent.Insert(0, b.bookId);
            }
            return Ok(obj);
        }

        // ---- the user's books ----

        private Reply BookShelf(Dictionary<string, string> f)
        {
            string userId = Field(f, "userId");
            if (AccountById(userId) == null)
            {
                return Fail("101", "用户不存在");
            }
            var list = new List<Dictionary<string, object>>();
            foreach (ShelfEntry e in ListOf(Shelves, userId))
            {
                Book b = BookById(e.BookId);
                if (b != null)
                {
                    Dictionary<string, object> j = BookJson(b);
                    j["collect"] = ListOf(Favourites, userId).Contains(b.bookId);
                    j["activity"] = e.Activity;
                    list.Add(j);
                }
            }
            return OkList(list);
        }

        private Reply AddToShelf(string userId, string bookId, bool activity)
        {
            if (AccountById(userId) == null)
            {
                return Fail("101", "用户不存在");
            }
            if (BookById(bookId) == null)
            {
                return Fail("103", "图书不存在");
            }
            List<ShelfEntry> shelf = ListOf(Shelves, userId);
            ShelfEntry e = shelf.FirstOrDefault(x => x.BookId == bookId);
            if (e == null)
            {
                shelf.Add(new ShelfEntry { BookId = bookId, Activity = activity });
            }
            else if (activity)
            {
                e.Activity = true;
            }
            return Ok(null);
        }

        private Reply AddBookShelf(Dictionary<string, string> f)
        {
            return AddToShelf(Field(f, "userId"), Field(f, "bookId"), false);
        }

        private Reply DelBookShelf(Dictionary<string, string> f)
        {
            string userId = Field(f, "userId");
            if (AccountById(userId) == null)
            {
                return Fail("101", "用户不存在");
            }
            string[] ids = Field(f, "bookIds").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            ListOf(Shelves, userId).RemoveAll(e => ids.Contains(e.BookId));
            return OkList(new List<object>());
        }

        private Reply DownloadBook(Dictionary<string, string> f)
        {
            if (BookById(Field(f, "bookId")) == null)
            {
                return Fail("103", "图书不存在");
            }
            Downloads.Add(new Download { UserId = Field(f, "userId"), BookId = Field(f, "bookId"), Type = Field(f, "type") });
            return Ok(null);
        }

        private Reply UserBooks(Dictionary<string, string> f, Dictionary<string, List<string>> lists)
        {
            string userId = Field(f, "userId");
            if (AccountById(userId) == null)
            {
                return Fail("101", "用户不存在");
            }
            return OkList(BooksJson(ListOf(lists, userId)));
        }

        private Reply CollectBook(Dictionary<string, string> f)
        {
            string userId = Field(f, "userId");
            string bookId = Field(f, "bookId");
            if (AccountById(userId) == null)
            {
                return Fail("101", "用户不存在");
            }
            if (BookById(bookId) == null)
            {
                return Fail("103", "图书不存在");
            }
            List<string> fav = ListOf(Favourites, userId);
            fav.Remove(bookId);
            if (Field(f, "status") == "1")
            {
                fav.Insert(0, bookId);
            }
            return Ok(null);
        }

        // ---- points ----

        private Reply BuyBook(Dictionary<string, string> f)
        {
            Account a = AccountById(Field(f, "userId"));
            Book b = BookById(Field(f, "bookId"));
            if (a == null)
            {
                return Fail("101", "用户不存在");
            }
            if (b == null)
            {
                return Fail("103", "图书不存在");
            }
            if (Owns(a.userId, b.bookId))
            {
                return Ok(null);
            }
            if (a.points < b.Price)
            {
                return Fail("201", "积分不足，请先充值");
            }
            a.points -= b.Price;
            Purchases.Add(new Purchase { UserId = a.userId, BookId = b.bookId, BookName = b.bookName, Point = b.Price, BuyWay = "1", GmtCreate = DateTime.Now });
            return Ok(null);
        }

        private Reply GetOrderId(Dictionary<string, string> f)
        {
            Account a = AccountById(Field(f, "userId"));
            PointConfig p = PointConfigs.FirstOrDefault(x => x.pointId == Field(f, "pointId"));
            if (a == null)
            {
                return Fail("101", "用户不存在");
            }
            if (p == null)
            {
                return Fail("104", "充值项不存在");
            }
            var o = new Order
            {
                OrderId = NewOrderId(), UserId = a.userId, PointId = p.pointId, Point = p.point,
                TotalFee = (int)Math.Round(p.price * 100), Channel = Field(f, "payChannel"), GmtCreate = DateTime.Now,
            };
            Orders.Add(o);
            return Ok(new Dictionary<string, object>
            {
                { "orderId", o.OrderId }, { "wxNotifyUrl", "http://203.0.113.10/fyapp/order/wxNotify.do" },
            });
        }

        private Reply AppCallBack(Dictionary<string, string> f)
        {
            Order o = Orders.FirstOrDefault(x => x.OrderId == Field(f, "orderId"));
            if (o == null)
            {
                return Fail("105", "订单不存在");
            }
            o.LastStatus = Field(f, "status");
            if (o.LastStatus == "0" && !o.Paid)
            {
                o.Paid = true;
                o.GmtPay = DateTime.Now;
                Account a = AccountById(o.UserId);
                if (a != null)
                {
                    a.points += o.Point;
                }
            }
            return Ok(null);
        }

        private Reply QueryOrders(Dictionary<string, string> f)
        {
            string userId = Field(f, "userId");
            if (AccountById(userId) == null)
            {
                return Fail("101", "用户不存在");
            }
            return OkList(Orders.Where(o => o.UserId == userId && o.Paid).OrderByDescending(o => o.GmtPay)
                .Select(o => new Dictionary<string, object>
                {
                    { "orderId", o.OrderId }, { "channel", o.Channel }, { "gmtPay", Time(o.GmtPay) },
                    { "totalFee", o.TotalFee }, { "point", o.Point },
                }).ToList());
        }

        private Reply BuyRecords(Dictionary<string, string> f)
        {
            string userId = Field(f, "userId");
            if (AccountById(userId) == null)
            {
                return Fail("101", "用户不存在");
            }
            return OkList(Purchases.Where(p => p.UserId == userId).OrderByDescending(p => p.GmtCreate)
                .Select(p => new Dictionary<string, object>
                {
                    { "gmtCreate", Time(p.GmtCreate) }, { "buyWay", p.BuyWay }, { "point", p.Point }, { "bookName", p.BookName },
                }).ToList());
        }

        // ---- school books (CDK) ----

        private Reply ActivityBook(Dictionary<string, string> f)
        {
            string userId = Field(f, "userId");
            string code = Field(f, "cdk").Trim();
            if (AccountById(userId) == null)
            {
                return Fail("101", "用户不存在");
            }
            Cdk cdk = Cdks.FirstOrDefault(c => c.cdk == code);
            if (cdk == null)
            {
                return Fail("106", "兑换码无效");
            }
            CdkActivation used = CdkActivations.FirstOrDefault(c => c.Cdk == code);
            if (used != null && used.UserId != userId)
            {
                return Fail("107", "兑换码已被使用");
            }
            if (used == null)
            {
                CdkActivations.Add(new CdkActivation { Cdk = code, UserId = userId, BookId = cdk.bookId });
            }
            AddToShelf(userId, cdk.bookId, true);
            return Ok(new Dictionary<string, object> { { "bookId", cdk.bookId } });
        }

        private Reply BooksWithCdk(Dictionary<string, string> f)
        {
            string userId = Field(f, "userId");
            if (AccountById(userId) == null)
            {
                return Fail("101", "用户不存在");
            }
            return OkList(BooksJson(CdkActivations.Where(c => c.UserId == userId).Select(c => c.BookId).Distinct()));
        }

        private Reply BookChapter(Dictionary<string, string> f)
        {
            List<Chapter> chapters;
            if (!Chapters.TryGetValue(Field(f, "bookId"), out chapters))
            {
                chapters = new List<Chapter>();
            }
            return OkList(chapters.Select(c => new Dictionary<string, object>
            {
                { "chapterName", c.chapterName },
                { "sectionList", c.sectionList.Select(s => new Dictionary<string, object> { { "sectionName", s.sectionName }, { "modelId", s.modelId } }).ToList() },
            }).ToList());
        }
    }
}
