/*
 * Runs the bookshelf screen as one state of the shared UI state machine. Awake registers the
 * transitions and button handlers. OnEnter fills the shelf from a bundled default list for
 * visitors, or from a server request for logged-in users. Each book becomes an instantiated
 * OneBook tile whose BookInfo gets its state from MainManager and whose icons follow that state;
 * the tiles are kept in myBook and destroyed on exit or reload. Tapping a tile requests the book's
 * details and stores them as MainManager's current book, then SelectBook either loads the local
 * bundle, starts a download or moves to the detail state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BookMainUIState : UGUIStateBehavier
{
    public Button userBtn;
    public Button deleteBtn;
    public Button storeBtn;
    public Button bookrackBtn;
    public Button personalBtn;
    public Button homePageBtn;
    [Tooltip("书架书籍的根")]
    public Transform bookrackRoot;
    public GameObject oneBookPre;
    public GameObject oneBookEmpty;
    public GameObject userPanel; //用户界面材料
    public GameObject localBookPanel; //本地打开界面
    [Tooltip("资源更新后，下载完成需要关闭的更新图标")]
    [HideInInspector] public GameObject downloadAfterUpdateIcon;
    /// <summary>
    /// Trailing tile placed after the real books. It is not added to myBook, so CleanBookList does
    /// not remove it; OnExit, ReloadLocalBook and ReloadAllBook destroy it separately.
    /// </summary>
    private GameObject emptyBook;

    /// <summary>
    /// Time.time of the last Escape press that did not quit, used by Update for the press-twice
    /// window.
    /// </summary>
    private float lastClickTime;
//书架上的书
    [HideInInspector] public List<OneBook> myBook = new List<OneBook>();

    #region 初始化

    private void Awake()
    {
        // ShowDownload and PersonalEnter are registered with Push, while every other event uses
        // Enter.
        Init(StateMachineManager.Instance.UIFSM);
        UIFSM
            .State("BookMainUIState")
            .On("Bookrack").Enter("BookMainUIState")
            .On("Login").Enter("LoginUIState")
            .On("GoBookStore").Enter("StoreUIState")
            .On("GoBookUser").Enter("UserUIState")
            .On("GoHomePge").Enter("HomePageState")
            .On("ShowDownload").Push("BookDetailUIState")
            .On("PersonalEnter").Push("PersonalCenterState")
            .On("SelectBook").Enter("ScanUIState")
            .On("HomePage").Enter("HomePageState");

        userBtn.onClick.AddListener(Onclick_UserBtn);
        deleteBtn.onClick.AddListener(Onclick_DeleteBtn);
        storeBtn.onClick.AddListener(Onclick_StoreBtn);
        personalBtn.onClick.AddListener(Onclick_PersonalClick);
        homePageBtn.onClick.AddListener(Onclick_HomePageClick);
        // The panel starts hidden and is shown again only by OnEnter.
        gameObject.SetActive(false);
    }

    public override void OnEnter(string prevState)
    {
        gameObject.SetActive(true);
        // An accountType of 0 means no logged-in user; no shelf request is sent then and the shelf
        // shows the default books.
        if (UnitySingleton<MainManager>.Instance.myUser.accountType == AccountType.Visitor)
        {
            Debug.Log("nouser");
            StartCoroutine(LoadDefaultBooks());
        }
        else
        {
            GetMyBookList();
        }

        // The local-book panel opened by the delete button is closed every time the shelf is
        // entered.
        localBookPanel.SetActive(false);
    }

    /// <summary>
    /// Loads the bundled default list from StreamingAssets, copies its cover images into the image
    /// cache on the first run, then builds the tiles through GetDefaultBookList.
    /// </summary>
    IEnumerator LoadDefaultBooks()
    {
        var defaultPath = Application.streamingAssetsPath + "/JsonTest/defaultbooklist.json";
        Debug.Log("defaultPath:" + defaultPath);
        WWW www = new WWW(defaultPath);
        yield return www;
        // An error does not end the coroutine: it waits one frame and carries on, so the code
        // below uses whatever defaultBookListData already holds.
        if (www.error != null)
        {
            yield return null;
        }
        if (www.isDone)
        {
            if (!string.IsNullOrEmpty(www.text) && www.text.Length > 0)
            {
                // Only non-empty text replaces defaultBookListData, and it is trimmed before
                // parsing.
                UnitySingleton<MainManager>.Instance.defaultBookListData = LocalBookListData.CreateFromJSON(www.text.Trim());
            }
        }

        //如果是第一次加载
        if (PlayerPrefs.GetInt("firstImg", 0) == 0)
        {
            // PlayerPrefs key firstImg is set to 1 after this loop, so the cover copy runs once
            // and later visitor loads skip it.
            for (int i = 0; i < UnitySingleton<MainManager>.Instance.defaultBookListData.bookList.Count; i++)
            {
                var url = UnitySingleton<MainManager>.Instance.defaultBookListData.bookList[i].bookImg;
                // Both the bundled cover and its cached copy are named by the hash code of the
                // image URL, so the source and target file names match.
                var name = url.GetHashCode().ToString();
                Debug.Log("name:" + name);
                var filePath = Application.streamingAssetsPath + "/" + url.GetHashCode();
                var targetPath = Application.persistentDataPath + "/ImageCache/" + url.GetHashCode();
                WWW wwwImg = new WWW(filePath);
                yield return wwwImg;
                if (wwwImg.error != null)
                {
                    // A cover that fails to load is skipped and is not retried, because the flag
                    // is still set after the loop.
                    continue;
                }
                if (wwwImg.isDone)
                {
                    Texture2D texture2D = wwwImg.texture;
                    if (texture2D)
                    {
                        byte[] bytes;
                        // Whatever the source format, the texture is re-encoded as PNG before it
                        // is written under persistentDataPath/ImageCache.
                        bytes = texture2D.EncodeToPNG();
                        System.IO.File.WriteAllBytes(targetPath, bytes);
                    }
                }
            }
            PlayerPrefs.SetInt("firstImg", 1);
        }


        yield return null;
        Debug.Log("默认书籍本数：" + UnitySingleton<MainManager>.Instance.defaultBookListData.bookList.Count);
        GetDefaultBookList();
    }

    #endregion
    private void Update()
    {
        // Escape twice within one second quits. For example, presses at 10.2 s and 10.9 s report
        // the quit and exit, while presses at 10.2 s and 11.5 s only show the tip again and
        // restart the window.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (Time.time - lastClickTime < 1)
            {
                Singleton<DataStatisticsManager>.Instance.UploadappQuit("main");
                Application.Quit();
            }
            else
            {
                lastClickTime = Time.time;
                UnitySingleton<UIManager>.Instance.myTipsPnael.ShowTip("再按一次返回退出应用");
            }
        }
    }

    public override void OnExit(string nextState)
    {
        // Stops every coroutine running on BookDataManager before the tiles are torn down.
        Singleton<BookDataManager>.Instance.StopAllCoroutines();
        // emptyBook is destroyed here because it is not in myBook.
        Destroy(emptyBook);
        CleanBookList(myBook);
        gameObject.SetActive(false);
    }

    private void GetBookImage(List<OneBook> _books)
    {
        Singleton<BookDataManager>.Instance.SetAsyncImage(_books);
    }


    public void GetDefaultBookList()
    {
        // Builds one tile per non-null default entry. Unlike the server path, it leaves
        // recentBookList untouched, and its trailing tile uses oneBookPre with no click handler.
        foreach (var item in UnitySingleton<MainManager>.Instance.defaultBookListData.bookList)
        {
            if (item != null)
            {
                Debug.Log("本地书籍：" + item.bookName);
                var temp = Instantiate(oneBookPre, bookrackRoot);
                var tempInfo = new BookInfo(item);
                temp.GetComponent<OneBook>().myBookInfo = tempInfo;
                temp.GetComponent<OneBook>().ClickEvent = OnClickOneBook;
                temp.GetComponent<OneBook>().bookStyle = 1;
                myBook.Add(temp.GetComponent<OneBook>());
                // SetBookStateIcon reads myBookInfo.bookState, so it follows CheckSetBookState on
                // the same BookInfo.
                UnitySingleton<MainManager>.Instance.CheckSetBookState(tempInfo);
                SetBookStateIcon(temp.GetComponent<OneBook>());
            }
        }

        emptyBook = Instantiate(oneBookPre, bookrackRoot);
        // Cover loading starts once for the whole list, after every tile exists.
        Singleton<BookDataManager>.Instance.SetAsyncImage(myBook);
    }
    /// <summary>
    /// 拿到书架上非本地书的书籍列表
    /// </summary>
    public void GetMyBookList()
    {
        // POSTs userId to MainManager.myBooks; WaitForRecentBook handles the reply.
        WWWForm form = new WWWForm();
        Debug.Log("userId：" + UnitySingleton<MainManager>.Instance.myUser.userId);
        form.AddField("userId", UnitySingleton<MainManager>.Instance.myUser.userId);
        WWW www = new WWW(MainManager.myBooks, form);
        StartCoroutine(WaitForRecentBook(www));
    }


    /// <summary>
    /// Waits for the shelf request. On success it rebuilds recentBookList and adds a tile per
    /// entry. On a business error the shelf is left as it was. CheckNeedDownload runs after any
    /// completed request without a transport error.
    /// </summary>
    IEnumerator WaitForRecentBook(WWW www)
    {
        yield return www;
        if (www.error != null)
        {
            Debug.Log("failed to requet" + www.error);
        }
        else if (www.isDone)
        {
            Debug.Log("www.text：" + www.text);
            BookListData bookListData = UnitySingleton<MainManager>.Instance.myDecoder.BookListDecoder(www.text);

            if (!bookListData.bizSucc)
            {
                Debug.Log("服务器请求报错：" + bookListData.errMsg);
            }
            else
            {
                // Cleared only on a successful reply, so recentBookList ends up holding exactly
                // the books from this reply.
                UnitySingleton<MainManager>.Instance.recentBookList.Clear();

                foreach (Hashtable item in bookListData.listObject)
                {
                    if (item != null)
                    {
                        Debug.Log("最近阅读：" + item["bookName"]);
                        var temp = Instantiate(oneBookPre, bookrackRoot);
                        var tempInfo = new BookInfo();

                        tempInfo.bookId = (string)item["bookId"];
                        tempInfo.bookName = (string)item["bookName"];
                        tempInfo.bookPublish = (string)item["bookPublish"];
                        tempInfo.bookImg = (string)item["bookImg"];
                        tempInfo.bookSize = (string)item["bookSize"];
                        // The heat field arrives as text and is stored twice: "120" becomes 120 in
                        // recommendationDegree and stays "120" in heatCount.
                        tempInfo.recommendationDegree = int.Parse((string)item["heat"]);
                        tempInfo.author = (string)item["author"];
                        tempInfo.bookDes = (string)item["bookDes"];
                        tempInfo.heatCount = (string)item["heat"];
                        tempInfo.pricePoint = (string)item["price"];
                        tempInfo.contentIntro = (string)item["contentIntro"];
                        tempInfo.authorIntro = (string)item["authorIntro"];
                        tempInfo.courseOutline = (string)item["courseOutline"];
                        tempInfo.downloadUrl = (string)item["downloadUrl"];
                        // collect and activity are cast to bool, while the other fields are cast
                        // to string.
                        tempInfo.collect = (bool)item["collect"];
                        tempInfo.activity = (bool)item["activity"];
                        UnitySingleton<MainManager>.Instance.recentBookList.Add(tempInfo);

                        temp.GetComponent<OneBook>().myBookInfo = tempInfo;
                        temp.GetComponent<OneBook>().ClickEvent = OnClickOneBook;
                        temp.GetComponent<OneBook>().bookStyle = 1;
                        myBook.Add(temp.GetComponent<OneBook>());
                        UnitySingleton<MainManager>.Instance.CheckSetBookState(tempInfo);
                        SetBookStateIcon(temp.GetComponent<OneBook>());
                    }
                }

                //最后一本书，跳转到书城
                if (emptyBook == null)
                {
                    // Created only if no trailing tile exists yet. Because it is instantiated
                    // after the book tiles, it sits last under bookrackRoot.
                    emptyBook = Instantiate(oneBookEmpty, bookrackRoot);
                    emptyBook.GetComponent<OneBook>().ClickEvent = ReturnToStore;
                }

                // Starts cover loading for every tile in myBook, including any that were already
                // on the shelf.
                GetBookImage(myBook);
            }
            // Runs whether or not the business call succeeded, so a pending auto-download is still
            // checked against the existing recentBookList.
            CheckNeedDownload();
        }
    }

    /// <summary>
    /// Matches the ClickEvent signature (bookId, userId) but ignores both and just fires
    /// GoBookStore.
    /// </summary>
    public void ReturnToStore(string bookId, string userId)
    {
        UIFSM.Trigger("GoBookStore");
    }

    /// <summary>
    /// Rebuilds the shelf from MainManager.myBookListData instead of the server. It refills
    /// recentBookList so that CheckNeedDownload can find the current book among these books.
    /// </summary>
    private void GetLocalBook()
    {
        UnitySingleton<MainManager>.Instance.recentBookList.Clear();
        foreach (var item in UnitySingleton<MainManager>.Instance.myBookListData.bookList)
        {
            if (item != null)
            {
                var temp = Instantiate(oneBookPre, bookrackRoot);
                var tempInfo = new BookInfo(item);
                UnitySingleton<MainManager>.Instance.recentBookList.Add(tempInfo);

                temp.GetComponent<OneBook>().myBookInfo = tempInfo;
                temp.GetComponent<OneBook>().ClickEvent = OnClickOneBook;
                temp.GetComponent<OneBook>().bookStyle = 1;
                myBook.Add(temp.GetComponent<OneBook>());
                UnitySingleton<MainManager>.Instance.CheckSetBookState(tempInfo);
                SetBookStateIcon(temp.GetComponent<OneBook>());
            }
        }
        emptyBook = Instantiate(oneBookEmpty, bookrackRoot);
        emptyBook.GetComponent<OneBook>().ClickEvent = ReturnToStore;
        GetBookImage(myBook);
        CheckNeedDownload();
    }
	
	public void ReloadLocalBook()
	{
		// Old tiles and the trailing tile go first, so the rebuild does not duplicate them.
		CleanBookList(myBook);
		Destroy(emptyBook);
		GetLocalBook();
	}
	
    public void UpdateScrollUITool()
    {
    }

    private void CheckNeedDownload()
    {
        // Scans recentBookList for curBookId. On the first match it runs SelectBook and clears
        // needDownload; with no match the flag stays set for a later load. GetDefaultBookList
        // never calls this.
        if (UnitySingleton<MainManager>.Instance.needDownload)
        {
            Debug.Log("自动点击下载：" + UnitySingleton<MainManager>.Instance.curBookId);
            for (var i = 0; i < UnitySingleton<MainManager>.Instance.recentBookList.Count; i++)
            {
                if (UnitySingleton<MainManager>.Instance.recentBookList[i].bookId ==
                    UnitySingleton<MainManager>.Instance.curBookId)
                {
                    SelectBook();
                    UnitySingleton<MainManager>.Instance.needDownload = false;
                    return;
                }
            }
        }


    }

    public void BookDownloadIcon(bool show)
    {
        // With show true, tiles whose book is not stored locally get the download icon and lose
        // the update icon. With show false, only tiles whose book is stored locally hide the
        // download icon. All other tiles are left as they are.
        for (var i = 0; i < myBook.Count; i++)
        {
            if (show)
            {
                if (!UnitySingleton<MainManager>.Instance.CheckLocalHasBook(myBook[i].myBookInfo.bookId))
                {
                    myBook[i].downloadImage.SetActive(show);
                    myBook[i].updateImage.SetActive(!show);
                }
            }
            else
            {
                if (UnitySingleton<MainManager>.Instance.CheckLocalHasBook(myBook[i].myBookInfo.bookId))
                {
                    myBook[i].downloadImage.SetActive(show);
                }
            }
        }
    }

    /// <summary>
    /// 根据书籍状态，设置按钮上图标的显示
    ///本地存在则不可见，远端没打开要显示下载图标，远端已打开要显示更新图标
    /// </summary>
    /// <param name="_oneBook"></param>
    public void SetBookStateIcon(OneBook _oneBook)
    {
        // Any state other than NotDownload and Localized reaches the last branch and shows the
        // update icon.
        if (_oneBook.myBookInfo.bookState == BookState.NotDownload)
        //本地未存储也未打开
        {
            _oneBook.downloadImage.SetActive(true);
            _oneBook.updateImage.SetActive(false);
        }
        else if (_oneBook.myBookInfo.bookState == BookState.Localized)
        //本地已存储未打开
        {
            _oneBook.downloadImage.SetActive(false);
            _oneBook.updateImage.SetActive(false);
        }
        else
        //本地已存储但远端打开
        {
            _oneBook.downloadImage.SetActive(false);
            _oneBook.updateImage.SetActive(true);
        }
    }

    public void UpdateAllBookState()
    {
        // Refreshes state and icons of the tiles already on the shelf without recreating them,
        // unlike ReloadAllBook.
        foreach (var item in myBook)
        {
            UnitySingleton<MainManager>.Instance.CheckSetBookState(item.myBookInfo);
            SetBookStateIcon(item);
            item.OnImageLoadEnd();
        }
    }

    public void ReloadAllBook()
    {
        // Clears all tiles, then rebuilds through the same visitor or server branch as OnEnter.
        CleanBookList(myBook);
        Destroy(emptyBook);
        if (UnitySingleton<MainManager>.Instance.myUser.accountType == AccountType.Visitor)
        {
            StartCoroutine(LoadDefaultBooks());
        }
        else
        {
            GetMyBookList();
        }
    }


    /// <summary>
    /// 更新删除书籍
    /// </summary>
    /// <param name="deleteBooks"></param>
    public void UpdateDeleteBook(List<OneBook> deleteBooks)
    {
        // Each tile with a matching bookId is destroyed and removed, so duplicates go too. The
        // inner loop runs backwards so that removing an entry does not shift indices still to be
        // visited. emptyBook and recentBookList are not changed.
        foreach (var item in deleteBooks)
        {
            //寻找删除的书籍
            for (var i = myBook.Count - 1; i >= 0; i--)
            {
                if (myBook[i].myBookInfo.bookId == item.myBookInfo.bookId)
                {
                    Destroy(myBook[i].gameObject);
                    myBook.Remove(myBook[i]);
                    Debug.Log(myBook.Count);
                }
            }
        }


    }
    #region 按钮点击事件
    public void Onclick_UserBtn()
    {
        // Visitors get showLoginUI set and go to login; logged-in users go to the user screen.
        if (UnitySingleton<MainManager>.Instance.myUser.accountType == AccountType.Visitor)
        {
            UnitySingleton<UIManager>.Instance.myLoginUIState.showLoginUI = true;
            UIFSM.Trigger("Login");
        }
        else
        {
            UIFSM.Trigger("GoBookUser");
        }
    }

    public void Onclick_DeleteBtn()
    {
        localBookPanel.SetActive(true);
    }

    private void Onclick_BookrackBtn()
    {
        UIFSM.Trigger("HomePage");
    }

    private void Onclick_PersonalClick()
    {
        UIFSM.Trigger("PersonalEnter");
    }

    private void Onclick_HomePageClick()
    {
        UIFSM.Trigger("HomePage");
    }

    public void Onclick_StoreBtn()
    {
        // Both branches fire GoBookStore; only for a visitor is showLoginUI also set on the login
        // state.
        if (UnitySingleton<MainManager>.Instance.myUser.accountType == AccountType.Visitor)
        {
            UnitySingleton<UIManager>.Instance.myLoginUIState.showLoginUI = true;
            UIFSM.Trigger("GoBookStore");
        }
        else
        {
            UIFSM.Trigger("GoBookStore");
        }
    }

    public void OnClickEmptyBook(BookInfo _bookinfo)
    {
        // A visitor is sent to login with showLoginUI set; a logged-in user goes to the store.
        if (UnitySingleton<MainManager>.Instance.myUser.accountType == AccountType.Visitor)
        {
            UnitySingleton<UIManager>.Instance.myLoginUIState.showLoginUI = true;
            UIFSM.Trigger("Login");
        }
        else
        {
            UIFSM.Trigger("GoBookStore");
        }
    }

    /// <summary>
    /// 单个书籍被点击，在这请求书籍详情和下载列表，请求成功应该跳转到详情界面
    /// </summary>
    public void OnClickOneBook(string bookId, string userId)
    {
        // POSTs bookId and userId to MainManager.oneBookInfo. The requested bookId is passed on
        // and becomes curBookId only when the reply succeeds with data.
        WWWForm form = new WWWForm();
        form.AddField("bookId", bookId);
        form.AddField("userId", userId);
        WWW www = new WWW(MainManager.oneBookInfo, form);
        StartCoroutine(WaitOneBookInfo(www, bookId));
    }

    /// <summary>
    /// On success it fills a BookInfo from the reply and sets its state, then stores a new BookInfo
    /// built from it as curBookInfo and calls SelectBook. A failed request, a business error or an
    /// empty obj leaves the current book unchanged.
    /// </summary>
    IEnumerator WaitOneBookInfo(WWW www, string bookId)
    {
        yield return www;
        if (www.error != null)
        {
            Debug.Log("failed to requet" + www.error);
        }
        else if (www.isDone)
        {
            Debug.Log("www.text：" + www.text);
            BookInfo tempInfo = new BookInfo();

            ReturnData _data = UnitySingleton<MainManager>.Instance.myDecoder.JsonSimpleDecoder(www.text);
            if (!_data.bizSucc)
            {
                Debug.Log("服务器请求报错：" + _data.errMsg);
                yield break;
            }

            if (_data.obj != null)
            {
                // curBookId is the id that was requested, not the one read from the reply.
                UnitySingleton<MainManager>.Instance.curBookId = bookId;
                tempInfo.bookId = (string)_data.obj["bookId"];
                tempInfo.bookName = (string)_data.obj["bookName"];
                tempInfo.bookPublish = (string)_data.obj["bookPublish"];
                tempInfo.bookImg = (string)_data.obj["bookImg"];
                tempInfo.bookSize = (string)_data.obj["bookSize"];
                tempInfo.recommendationDegree = int.Parse((string)_data.obj["heat"]);
                tempInfo.author = (string)_data.obj["author"];
                tempInfo.bookDes = (string)_data.obj["bookDes"];
                tempInfo.heatCount = (string)_data.obj["heat"];
                tempInfo.pricePoint = (string)_data.obj["price"];
                tempInfo.contentIntro = (string)_data.obj["contentIntro"];
                tempInfo.authorIntro = (string)_data.obj["authorIntro"];
                tempInfo.courseOutline = (string)_data.obj["courseOutline"];
                tempInfo.downloadUrl = (string)_data.obj["downloadUrl"];
                // alreadyBuy comes from the reply's buy field; activity is not read here, unlike
                // the shelf list.
                tempInfo.alreadyBuy = (bool)_data.obj["buy"];
                tempInfo.collect = (bool)_data.obj["collect"];
                UnitySingleton<MainManager>.Instance.CheckSetBookState(tempInfo);
                UnitySingleton<MainManager>.Instance.curBookInfo = new BookInfo(tempInfo);
                // The loop does not stop at a match, so if several tiles share the id, the last
                // one's update icon is kept.
                for (var i = 0; i < myBook.Count; i++)
                {
                    if (myBook[i].myBookInfo.bookId ==
                        UnitySingleton<MainManager>.Instance.curBookId)
                    {
                        // The tile is found in myBook itself, so it stays right after a delete or
                        // when the default list fills myBook but not recentBookList.
                        downloadAfterUpdateIcon = myBook[i].GetComponent<OneBook>().updateImage;
                    }
                }
                SelectBook();
            }
        }
    }

    /// <summary>
    /// 书籍判断是否已存在，如果已存在进入
    /// 如果存在，在点击选择书籍后进行检查判断，如果
    /// </summary>
    public void SelectBook()
    {

        // Four outcomes. A local book marked _DownloadedButOld goes to the detail screen. Any
        // other local book shows the wait text and loads its bundle. A missing book with
        // needDownload set starts the network download directly. Any other missing book goes to
        // the detail screen.
        if (UnitySingleton<MainManager>.Instance.CheckLocalHasBook(UnitySingleton<MainManager>.Instance.curBookId))
        {
            // bookState is compared with the BookStateTag value cast to int.
            if (UnitySingleton<MainManager>.Instance.curBookInfo.bookState == (int)BookStateTag._DownloadedButOld)
            {
                ShowDownload();
            }
            else
            {
                UnitySingleton<UIManager>.Instance.myTipsPnael.ShowWaitNatText(String.Empty);
                // lastUI is 0 on this direct-load path, while ShowDownload sets it to 1.
                UnitySingleton<UIManager>.Instance.myBookDetailUIState.lastUI = 0;
                UnitySingleton<AssetBundleManager>.Instance.TryGetBundle(UnitySingleton<MainManager>.Instance.curBookInfo);
            }
        }
        else
        {
            if (UnitySingleton<MainManager>.Instance.needDownload)
            {

                UnitySingleton<AssetBundleManager>.Instance.StartNatDownloadBookAssetBundle(UnitySingleton<MainManager>.Instance.curBookInfo);
            }
            else
            {
                ShowDownload();
            }
        }
    }
    /// <summary>
    /// 需要检查更新时
    /// </summary>
    public void ConfirmDownload()
    {
        // Same steps as SelectBook's direct-load branch, except that lastUI is not set: it shows
        // the wait text and tries to load curBookInfo's bundle.
        Debug.Log("11");
        UnitySingleton<UIManager>.Instance.myTipsPnael.ShowWaitNatText(string.Empty);
        UnitySingleton<AssetBundleManager>.Instance.TryGetBundle(UnitySingleton<MainManager>.Instance.curBookInfo);
    }

    public void ConfirmNetDownload()
    {
        Debug.Log("22");
        // Opens the download panel, then starts the network download of curBookInfo.
        UnitySingleton<UIManager>.Instance.myTipsPnael.DownloadPanelEnter(null);
        UnitySingleton<AssetBundleManager>.Instance.StartNatDownloadBookAssetBundle(UnitySingleton<MainManager>.Instance.curBookInfo);
    }

    public void GotoScanUI()
    {
        // Moves to ScanUIState and reports use of curBookId with the value "1".
        UIFSM.Trigger("SelectBook");
        Singleton<DataStatisticsManager>.Instance.UploadbookUse(UnitySingleton<MainManager>.Instance.curBookId, "1");
    }
#endregion
    /// <summary>
    /// 跳转到单个书籍详情界面
    /// </summary>
    public void ShowDownload()
    {
        // lastUI is written before the trigger, so it is already set when BookDetailUIState is
        // pushed.
        UnitySingleton<UIManager>.Instance.myBookDetailUIState.lastUI = 1;
        UIFSM.Trigger("ShowDownload");
    }

    private void CleanBookList(List<OneBook> _bookList)
    {
        // The list is cleared only after the loop, because changing a List inside foreach over it
        // throws.
        foreach (var item in _bookList)
        {
            Destroy(item.gameObject);
        }

        _bookList.Clear();
    }
}
