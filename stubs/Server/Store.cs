// Stand-in for the app's backend server: the records it keeps, its seed data and its book bundles.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using Newtonsoft.Json;

namespace Backend
{
    public class Book
    {
        public string bookId;
        public string bookName;
        public string bookPublish;
        public string author;
        public string bookDes;
        public string price;
        public string heat;
        public string publishDate;
        public string bookSize;
        public string bookImg;
        public string contentIntro;
        public string authorIntro;
        public string courseOutline;
        /// <summary>Given to visitors (the app's default books): bookInfo.do answers buy:true to an empty userId.</summary>
        public bool visitor;
        [JsonIgnore] public string downloadUrl;
        [JsonIgnore] public string bundleMd5;
        [JsonIgnore] public byte[] bundle;

        public int Price { get { return int.Parse(price); } }
    }

    public class Section
    {
        public string sectionName;
        public string modelId;
    }

    public class Chapter
    {
        public string chapterName;
        public List<Section> sectionList = new List<Section>();
    }

    public class Cdk
    {
        public string cdk;
        public string bookId;
    }

    public class PointConfig
    {
        public string pointId;
        public int point;
        public double price;
    }

    public class AppVersion
    {
        public string versionNum;
        public string downloadUrl;
    }

    public class Account
    {
        public string userId;
        public string cell;
        public string userName;
        public int points;
        public string psw;
        public string openId;
        public string headUrl;
        public string province;
        public string city;
        public string area;
    }

    public class ShelfEntry
    {
        public string BookId;
        public bool Activity;
    }

    public class Order
    {
        public string OrderId;
        public string UserId;
        public string PointId;
        public int Point;
        public int TotalFee;
        public string Channel;
        public bool Paid;
        public string LastStatus;
        public DateTime GmtCreate;
        public DateTime GmtPay;
    }

    public class Purchase
    {
        public string UserId;
        public string BookId;
        public string BookName;
        public int Point;
        public string BuyWay;
        public DateTime GmtCreate;
    }

    public class Feedback
    {
        public string UserId;
        public string Phone;
        public string Content;
        public DateTime Time;
    }

    public class CdkActivation
    {
        public string Cdk;
        public string UserId;
        public string BookId;
    }

    public class Download
    {
        public string UserId;
        public string BookId;
        public string Type;
    }

    public class StatRecord
    {
        public string Endpoint;
        public Dictionary<string, string> Fields;
    }

    public partial class BackendServer
    {
        public const string BundleUrlPrefix = "http://203.0.113.15:8080/book/";

        /// <summary>Lock this while reading or changing any state below from outside.</summary>
        public readonly object Sync = new object();

        public readonly string DataDir;
        public readonly string BundlesDir;
        public readonly byte[] CoverPng;

        // Seed data (changeable by tests).
        public List<Book> Books;
        public Dictionary<string, List<Chapter>> Chapters;
        public List<Cdk> Cdks;
        public List<PointConfig> PointConfigs;
        public AppVersion LatestVersion;

        // State kept while running.
        public List<Account> Accounts;
        public Dictionary<string, List<ShelfEntry>> Shelves = new Dictionary<string, List<ShelfEntry>>();
        public Dictionary<string, List<string>> RecentReading = new Dictionary<string, List<string>>();
        public Dictionary<string, List<string>> Favourites = new Dictionary<string, List<string>>();
        public List<Order> Orders = new List<Order>();
        public List<Purchase> Purchases = new List<Purchase>();
        public List<Feedback> Feedbacks = new List<Feedback>();
        public List<CdkActivation> CdkActivations = new List<CdkActivation>();
        public List<Download> Downloads = new List<Download>();
        public Dictionary<string, string> ScanLoginSids = new Dictionary<string, string>();
        public List<StatRecord> Statistics = new List<StatRecord>();

        private int nextUserId = 20001;
        private int nextOrder = 1;

        private T Load<T>(string file)
        {
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(Path.Combine(DataDir, file)));
        }

        private void LoadSeed()
        {
            Books = Load<List<Book>>("books.json");
            Chapters = Load<Dictionary<string, List<Chapter>>>("chapters.json");
            Cdks = Load<List<Cdk>>("cdks.json");
            PointConfigs = Load<List<PointConfig>>("points.json");
            LatestVersion = Load<AppVersion>("version.json");
            Accounts = Load<List<Account>>("accounts.json");
            foreach (Account a in Accounts)
            {
                nextUserId = Math.Max(nextUserId, int.Parse(a.userId) + 1);
            }
            foreach (Book b in Books)
            {
                string folder = Path.Combine(BundlesDir, b.bookId);
                if (Directory.Exists(folder))
                {
                    b.bundle = BuildBundle(folder);
                    b.bundleMd5 = Md5(b.bundle);
                    b.bookSize = b.bundle.Length.ToString();
                }
                else
                {
                    // No bundle: the URL has the usual form but its file is missing.
                    b.bundleMd5 = Md5(System.Text.Encoding.UTF8.GetBytes("missing " + b.bookId));
                }
                b.downloadUrl = BundleUrlPrefix + b.bundleMd5 + ".u3d";
            }
        }

        /// <summary>The bundle stand-in: a zip of the folder's files, sorted by name, fixed time, stored.</summary>
        public static byte[] BuildBundle(string folder)
        {
            DateTimeOffset stamp = new DateTimeOffset(2020, 1, 1, 0, 0, 0, TimeSpan.Zero);
            var files = Directory.GetFiles(folder, "*", SearchOption.AllDirectories)
                .Select(f => Path.GetRelativePath(folder, f).Replace('\\', '/'))
                .OrderBy(n => n, StringComparer.Ordinal).ToList();
            using (var ms = new MemoryStream())
            {
                using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
                {
                    foreach (string name in files)
                    {
                        ZipArchiveEntry e = zip.CreateEntry(name, CompressionLevel.NoCompression);
                        e.LastWriteTime = stamp;
                        using (Stream s = e.Open())
                        {
                            byte[] data = File.ReadAllBytes(Path.Combine(folder, name));
                            s.Write(data, 0, data.Length);
                        }
                    }
                }
                return ms.ToArray();
            }
        }

        public static string Md5(byte[] data)
        {
            return Convert.ToHexString(MD5.HashData(data)).ToLowerInvariant();
        }

        // Look-ups (call under Sync).
        public Account AccountById(string userId)
        {
            return string.IsNullOrEmpty(userId) ? null : Accounts.FirstOrDefault(a => a.userId == userId);
        }

        public Account AccountByCell(string cell)
        {
            return string.IsNullOrEmpty(cell) ? null : Accounts.FirstOrDefault(a => a.cell == cell);
        }

        public Account AccountByOpenId(string openId)
        {
            return string.IsNullOrEmpty(openId) ? null : Accounts.FirstOrDefault(a => a.openId == openId);
        }

        public Book BookById(string bookId)
        {
            return Books.FirstOrDefault(b => b.bookId == bookId);
        }

        private Account NewAccount(string cell, string userName)
        {
            var a = new Account { userId = (nextUserId++).ToString(), cell = cell, userName = userName };
            Accounts.Add(a);
            return a;
        }

        private string NewOrderId()
        {
            return DateTime.Now.ToString("yyyyMMddHHmmss") + (nextOrder++).ToString("D4");
        }

        private static List<T> ListOf<T>(Dictionary<string, List<T>> map, string userId)
        {
            List<T> list;
            if (!map.TryGetValue(userId, out list))
            {
                list = new List<T>();
                map[userId] = list;
            }
            return list;
        }

        public bool Owns(string userId, string bookId)
        {
            return Purchases.Any(p => p.UserId == userId && p.BookId == bookId)
                || CdkActivations.Any(c => c.UserId == userId && c.BookId == bookId);
        }
    }
}
