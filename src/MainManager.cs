/*
 * Keeps app-wide state in a Unity singleton: server endpoint strings, the current user, the local
 * and default book lists, and shop, shelf and recent-book caches created in Awake. Update drives a
 * countdown that calls OneSecDelegate once per elapsed second with the seconds left. The
 * book-state methods compare a server BookInfo with the matching entry of myBookListData, which
 * must be assigned first, and write the result into bookState. On start it sets the Android status
 * bar through JNI calls run on the activity's UI thread.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;
using cn.sharesdk.unity3d;

public class MainManager : UnitySingleton<MainManager>
{

    #region Interface
    /// <summary>
    /// All endpoint strings share one host. Several pairs point at the same path: loginWeChatUrl
    /// and wechatLoginUrl, updatePswUrl and revisePsw, recentBooks and myViewUrl, and rechargeUrl
    /// and myPayInfoListUrl.
    /// </summary>
    public static string loginUrl = "http://203.0.113.10:80/fyapp/userLogin.do";
    public static string newLoginUrl = "http://203.0.113.10:80/fyapp/login.do";
    public static string loginWeChatUrl = "http://203.0.113.10:80/fyapp/weChatLogin.do";
    public static string registerUrl = "http://203.0.113.10:80/fyapp/register.do";
    public static string updatePswUrl = "http://203.0.113.10:80/fyapp/updatePsw.do";

    public static string wechatLoginUrl = "http://203.0.113.10:80/fyapp/weChatLogin.do";
    public static string revisePsw = "http://203.0.113.10:80/fyapp/updatePsw.do";
    public static string bookShop = "http://203.0.113.10:80/fyapp/recommendBook.do";
    public static string myBooks = "http://203.0.113.10:80/fyapp/bookShelf.do";
    public static string recentBooks = "http://203.0.113.10:80/fyapp/recentReading.do";
    public static string oneBookInfo = "http://203.0.113.10:80/fyapp/bookInfo.do";
    public static string addMyBooks = "http://203.0.113.10:80/fyapp/addBookShelf.do";
    public static string hadBooks = "http://203.0.113.10:80/fyapp/userHaveBook.do";
    public static string updataRecentBooks = "http://203.0.113.10:80/fyapp/updateSort.do";
    public static string searchBooks = "http://203.0.113.10:80/fyapp/queryBook.do";
    public static string downloadBooks = "http://203.0.113.10:80/fyapp/download.do";
    public static string updateApp = "http://203.0.113.10:80/fyapp/updateVersion.do";
    public static string bindPhoneUrl = "http://203.0.113.10:80/fyapp/bindPhone.do";
    public static string codeLoginUrl = "http://203.0.113.10:80/app/scanLogin.do";
    public static string deleteBooks = "http://203.0.113.10:80/fyapp/delBookShelf.do";
    public static string newestBooks = "http://203.0.113.10:80/fyapp/queryBookLatest.do";
    public static string hotestBooks = "http://203.0.113.10:80/fyapp/queryBookHeat.do";
    public static string rechargeUrl = "http://203.0.113.10:80/fyapp/selectAllPointConfigs.do";
    public static string getOrderId = "http://203.0.113.10:80/fyapp/order/getOrderId.do";
    public static string chargeCallBack = "http://203.0.113.10:80/fyapp/order/appCallBack.do";
    public static string userInfo = "http://203.0.113.10:80/fyapp/userInfo";
    public static string buyBook = "http://203.0.113.10:80/fyapp/buyBook.do";
    public static string myChargePayUrl = "http://203.0.113.10:80/fyapp/order/queryOrderByUserId.do";
    public static string myChargeBuyUrl = "http://203.0.113.10:80/fyapp/bookBuyRecordList";
    public static string myViewUrl = "http://203.0.113.10:80/fyapp/recentReading.do";
    public static string myPayInfoListUrl = "http://203.0.113.10:80/fyapp/selectAllPointConfigs.do";
    public static string myPulisherUrl = "http://203.0.113.10:80/fyapp/publishBook.do";
    public static string myFeedbackUrl = "http://203.0.113.10:80/fyapp/saveFeedback.do";
    public static string myActiveBookUrl = "http://203.0.113.10:80/fyapp/activityBook";
    public static string myBookWithcdkUrl = "http://203.0.113.10:80/fyapp/queryBookWithCDK";
    public static string myCollecctUrl = "http://203.0.113.10:80/fyapp/queryBookCollect";
    public static string myBookCollecctUrl = "http://203.0.113.10:80/fyapp/collectBook";
    public static string myBookChapterUrl = "http://203.0.113.10:80/fyapp/bookChapter.do";
    #endregion

    /// <summary>
    /// Receives the seconds remaining each time the countdown steps down by one.
    /// </summary>
    public delegate void CountdownDelegate(int nowTime);
    public CountdownDelegate OneSecDelegate;
    /// <summary>
    /// Countdown state. isCountStart gates Update, clockTime is the last whole second reported, and
    /// countTime is the fractional time left. countTime is lowered by Time.deltaTime only while
    /// running, so pausing freezes it.
    /// </summary>
    protected bool isCountStart;
    protected int clockTime;
    protected float countTime;

    /// <summary>
    /// Static because the UI-thread runnable takes no arguments and reads the flag value from here.
    /// </summary>
    public static int newStatusBarValue;

    public MyDecoder myDecoder;
    [HideInInspector]
    public ObbetiaUser myUser;
    [HideInInspector]
    public LocalBookListData myBookListData;
    [HideInInspector]
    public LocalBookListData defaultBookListData;
    public SMSTypeState smsState;
    [HideInInspector]
    public GameObject myTarget;
    [HideInInspector]
    public GameObject subPart;
    [HideInInspector]
    public bool myOpenTheSecondaryInterface;
    public string curBookId = string.Empty;

    public BookInfo curBookInfo;
    public bool needDownload;


    /// <summary>
    /// Charge parameters, replaced together by SetChargeValue.
    /// </summary>
    public string pointId = "161820190522000002";
    public string feeValue = "1";

    public Dictionary<string, BookInfo> shopBookInfoList;
    public Dictionary<string, BookInfo> myBookList;
    public List<BookInfo> recentBookList;

    /// <summary>
    /// The collections are created here, so other scripts must not read them before this Awake has
    /// run. The sleep timeout keeps the screen from dimming while the app is open.
    /// </summary>
    private void Awake()
    {
        myDecoder = new MyDecoder();
        myUser = new ObbetiaUser();
        shopBookInfoList = new Dictionary<string, BookInfo>();
        myBookList = new Dictionary<string, BookInfo>();
        recentBookList = new List<BookInfo>();
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    private void Start()
    {
        Show();
    }

    void Update()
    {
        if (isCountStart)
        {
            countTime -= Time.deltaTime;
            // Fires once countTime falls more than a second below clockTime. Example: start at 10.
            // After 1.02 s countTime is 8.98, and 10 - 8.98 - 1 = 0.02 > 0, so clockTime becomes 9
            // and the delegate gets 9. The next step waits until countTime drops below 8.
            if (clockTime - countTime - 1.0f > 0)
            {
                clockTime--;
                // A listener must be assigned before the countdown starts, since invoking a null
                // delegate throws.
                OneSecDelegate(clockTime);
            }
        }
    }

    /// <summary>
    /// 开始倒计时
    /// </summary>
    /// <param name="countTime"></param>
    public void CountDownStart(int countTime)
    {
        isCountStart = true;
        clockTime = countTime;
        // Both values start equal, so the first step comes after just over one second.
        this.countTime = clockTime;
    }

    /// <summary>
    /// 暂停倒计时
    /// </summary>
    public void CountDownPause()
    {
        isCountStart = false;
    }

    /// <summary>
    /// 继续倒计时
    /// </summary>
    public void CountDownResume()
    {
        // Continues from the stored countTime, so time spent paused is not counted.
        isCountStart = true;
    }

    /// <summary>
    /// 停止倒计时
    /// </summary>
    public void CountDownStop()
    {
        isCountStart = false;
        countTime = 0;
    }


    public void SetChargeValue(int i,string pointIds)
    {
        // Stores the charge point id and the amount as text; for example, 30 becomes "30".
        pointId = pointIds;
        feeValue = i.ToString();
    }


    public bool CheckLocalHasBook(string _id)
    {
        bool temboolval = false;
        // Scans the whole list without stopping at the first match and returns true if any entry
        // has the id. Throws if myBookListData is null.
        for (int i = myBookListData.bookList.Count - 1; i >= 0; i--)
        {
            if (myBookListData.bookList[i].bookId == _id)
            {
                temboolval = true;
            }
        }
        return temboolval;
    }

    public void CheckSetBookState(BookInfo _bookInfo)
    {
        if (!CheckLocalHasBook(_bookInfo.bookId))
        {
            _bookInfo.bookState = (int)BookStateTag._Undownloaded;
        }
        else
        {
            for (int i = myBookListData.bookList.Count - 1; i >= 0; i--)
            {
                if (myBookListData.bookList[i].bookId == _bookInfo.bookId)
                {
                    // The MD5 is taken from the download URL by cutting a fixed server prefix and
                    // the .u3d suffix, so prefix + abc.u3d gives abc. The URL is assumed to have
                    // that shape; one shorter than prefix plus suffix throws.
                    string tempMd5 = _bookInfo.downloadUrl.Remove(0, "http://203.0.113.10:8080/book/".Length);
                    tempMd5 = tempMd5.Remove(tempMd5.Length - ".u3d".Length, ".u3d".Length);
                    // The same id with a different MD5 marks the local copy as out of date.
                    if (myBookListData.bookList[i].bookMd5 != tempMd5)
                    {
                        _bookInfo.bookState = (int)BookStateTag._DownloadedButOld;
                    }
                    else
                    {
                        _bookInfo.bookState = (int)BookStateTag._Downloaded;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Looks in recentBookList, not myBookList, and stops at the first id match.
    /// </summary>
    public bool CheckInBookShelf(BookInfo _bookInfo)
    {
        bool tempFlag = false;

        foreach (var item in recentBookList)
        {
            if (item.bookId == _bookInfo.bookId)
            {
                tempFlag = true;
                break;
            }
        }


        return tempFlag;
    }

    /// <summary>
    /// Works like CheckSetBookState, except that a locally stored book missing from recentBookList
    /// is also reported as undownloaded.
    /// </summary>
    public void StoreCheckSetBookState(BookInfo _bookInfo)
    {
        if (!CheckLocalHasBook(_bookInfo.bookId))
        {
            _bookInfo.bookState = (int)BookStateTag._Undownloaded;
        }
        else if (CheckInBookShelf(_bookInfo))
        {
            for (int i = myBookListData.bookList.Count - 1; i >= 0; i--)
            {
                if (myBookListData.bookList[i].bookId == _bookInfo.bookId)
                {
                    string tempMd5 = _bookInfo.downloadUrl.Remove(0, "http://203.0.113.10:8080/book/".Length);
                    tempMd5 = tempMd5.Remove(tempMd5.Length - ".u3d".Length, ".u3d".Length);
                    if (myBookListData.bookList[i].bookMd5 != tempMd5)
                    {
                        _bookInfo.bookState = (int)BookStateTag._DownloadedButOld;
                    }
                    else
                    {
                        _bookInfo.bookState = (int)BookStateTag._Downloaded;
                    }
                }
            }
        }
        else
        {
            _bookInfo.bookState = (int)BookStateTag._Undownloaded;
        }
    }

    #region 程序退出监听

    void OnApplicationQuit()
    {
        // On quit, the WeChat authorization is cancelled through ShareSDK and the user's cell
        // value is cleared.
        Singleton<ShareSDKManager>.Instance.ssdk.CancelAuthorize(PlatformType.WeChat);
        myUser.cell = null;
    }
    #endregion

    #region Android

    /// <summary>
    /// Hide and Show differ only in the value passed as both flags and mask to the Android window's
    /// setFlags.
    /// </summary>
    public static void Hide()
    {
        setStatusBarValue(0);
    }

    public static void Show()
    {
        setStatusBarValue(2048);
    }

    static void setStatusBarValue(int value)
    {
        newStatusBarValue = value;

        // Posts the window change to the activity's UI thread through runOnUiThread; the using
        // blocks release the Java references.
        using (AndroidJavaClass activityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject activity = activityClass.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                activity.Call("runOnUiThread", new AndroidJavaRunnable(setStatusBarValueInThread));
            }
        }
    }

    static void setStatusBarValueInThread()
    {
        using (AndroidJavaClass activityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject activity = activityClass.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                using (AndroidJavaObject window = activity.Call<AndroidJavaObject>("getWindow"))
                {
                    // The same value serves as flag bits and as mask, so only those bits are
                    // changed.
                    window.Call("setFlags", newStatusBarValue, newStatusBarValue);
                }
            }
        }
    }

    #endregion
}
