/*
 * Runs the store screen as a state of the shared UI state machine. Awake registers its transitions
 * and button listeners, then hides the screen until OnEnter. WaitForBookShop and
 * WaitForPulisherBook turn server entries into BookInfo objects, register each new id in
 * MainManager.shopBookInfoList and create OneBook items whose taps reach OnClickOneBook. An empty
 * myShopBook or myPublisherBook marks that list as not yet loaded. A tap fetches the book's
 * details, stores them as MainManager.curBookInfo and fires SelectBook.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Store screen state. It loads the full book list and the per-publisher lists once each, and on
/// later visits refreshes the state of the book items it already built and loads the covers that
/// did not finish.
/// </summary>
public class StoreUIState : UGUIStateBehavier
{
    public Button bookrackBtn;
    public Button storeBtn;
    public Button userBtn;
    public Button homePageBtn;
    public GameObject userPanel;
    public Button searchBtn;

    public Transform bookRecommendedRoot;
    public Transform bookPublisherRoot;
    public Transform bookSearchRoot;

    public GameObject oneBookPre;
    public GameObject publisher;
    /// <summary>
    /// Template instantiated once per publisher as the parent of that publisher's book items; the
    /// publisher's toggle shows or hides it.
    /// </summary>
    public GameObject publisherContentHolder;//各个出版社的绑定物体，通过toggle展示和隐藏书籍

    public Text searchInput;
    public Dropdown searchTypeDropdown;

    public GameObject bookshopPanel;
    public GameObject resultImg;

    /// <summary>
    /// Items of the full store list. Count 0 is the not-yet-loaded test used by OnEnter and
    /// StoreBookClick.
    /// </summary>
    List<OneBook> myShopBook = new List<OneBook>();
    /// <summary>
    /// Items of every publisher, kept in one flat list.
    /// </summary>
    List<OneBook> myPublisherBook = new List<OneBook>();
    /// <summary>
    /// One toggle per publisher header, all turned off by SetToggleOff.
    /// </summary>
    List<Toggle> publisherTolggles = new List<Toggle>();
    void Awake()
    {
        Init(StateMachineManager.Instance.UIFSM);

        // BookrackBook, GoBookStore and GoHomePage use Enter, and the other events use Push.
        // GoBookStore enters this same state.
        UIFSM.State("StoreUIState")
                .On("BookrackBook")
                .Enter("BookMainUIState")
                .On("GoBookStore")
                .Enter("StoreUIState")
                .On("GoBookUser")
                .Push("PersonalCenterState")
                .On("GoHomePage")
                .Enter("HomePageState")
                .On("SelectBook")
                .Push("BookDetailUIState")
                .On("SchoolBook")
                .Push("SchoolDistrictUIState")
                .On("SearchBook")
                .Push("SearchUIState");


        bookrackBtn.onClick.AddListener(Onclick_BookrackBtn);
        storeBtn.onClick.AddListener(Onclick_StoreBtn);
        userBtn.onClick.AddListener(Onclick_UserBtn);
        homePageBtn.onClick.AddListener(Onclick_HomePageBtn);

       // Stays hidden until the state machine calls OnEnter.
       gameObject.SetActive(false); 

    }

    public override void OnEnter(string prevState)
    {
        gameObject.SetActive(true);

        // The first visit fetches the list; later visits only refresh the state of the items
        // already built.
        if (myShopBook.Count == 0)
        {
            CheckBookStore();
        }

        else
        {
            ReCheckSetBook();
        }
        // Cover loads stopped on leaving start again for the books still showing the loading
        // picture.
        Sprite loading = Singleton<BookDataManager>.Instance.loadingPic;
        // Items are picked by comparing their sprite with BookDataManager's loadingPic reference.
        GetBookImage(myShopBook.FindAll(book => book.bookImg.sprite == loading));
        GetBookImage(myPublisherBook.FindAll(book => book.bookImg.sprite == loading));
    }



    void CheckBookStore()
    {//书城
        WWWForm form = new WWWForm();
        form.AddField("pageNo", 1);
        // A page size of 999 with page 1 fetches the whole list in one request.
        form.AddField("pageSize", 999);
        WWW www = new WWW(MainManager.bookShop, form);
        // The target root and list are passed in, so the coroutine fills whichever container it is
        // given.
        StartCoroutine(WaitForBookShop(www, bookRecommendedRoot, myShopBook));
    }


    void UpdateBookStore()
    {
    }

    /// <summary>
    /// 书城页面
    /// </summary>
    IEnumerator WaitForBookShop(WWW www, Transform root, List<OneBook> books)
    {
        yield return www;
        // A second fetch started before the first reply filled the list adds nothing.
        if (books.Count > 0)
        {
            yield break;
        }
        if (www.error != null)
        {
            print("failed to requet" + www.error);
        }
        else if (www.isDone)
        {
            print("www.text：" + www.text);
            BookListData bookListData = MainManager.Instance.myDecoder.BookListDecoder(www.text);
            if (!bookListData.bizSucc)
            {
                print("服务器请求报错：" + bookListData.errMsg);
            }
            else
            {

                print("listObject.Count:" + bookListData.listObject.Count);

                // Null entries are skipped without creating an item.
                foreach (Hashtable hashtable in bookListData.listObject)
                {
                    if (hashtable != null)
                    {

                        print("书籍列表：" + hashtable["bookName"]);

                        // The item is instantiated before bookId is checked; an entry without a
                        // bookId has its item destroyed again and is not added to books.
                        GameObject go = Instantiate(oneBookPre, root);

                        BookInfo bookInfo = new BookInfo();
                        bookInfo.bookId = (string)hashtable["bookId"];
                        bookInfo.bookName = (string)hashtable["bookName"];
                        bookInfo.bookPublish = (string)hashtable["bookPublish"];
                        bookInfo.bookImg = (string)hashtable["bookImg"];
                        bookInfo.bookSize = (string)hashtable["bookSize"];
                        // recommendationDegree and heatCount both come from "heat". int.Parse
                        // throws on a missing or non-numeric value, which ends the coroutine.
                        bookInfo.recommendationDegree = int.Parse((string)hashtable["heat"]);
                        bookInfo.author = (string)hashtable["author"];
                        bookInfo.bookDes = (string)hashtable["bookDes"];
                        //书详情
                        bookInfo.heatCount = (string)hashtable["heat"];
                        bookInfo.pricePoint = (string)hashtable["price"];
                        bookInfo.contentIntro = (string)hashtable["contentIntro"];
                        bookInfo.authorIntro = (string)hashtable["authorIntro"];
                        bookInfo.courseOutline = (string)hashtable["courseOutline"];
                        bookInfo.downloadUrl = (string)hashtable["downloadUrl"];
                        print("bookId:" + bookInfo.bookId);
                        if (bookInfo.bookId != null)
                        {
                            // The first BookInfo registered for an id is kept, so the same book
                            // met later, for example in a publisher list, doesn't replace it.
                            if (!MainManager.Instance.shopBookInfoList.ContainsKey(bookInfo.bookId))
                            {
                                MainManager.Instance.shopBookInfoList.Add(bookInfo.bookId, bookInfo);
                            }
                        }
                        else
                        {
                            Destroy(go);
                            continue;
                        }

                        go.GetComponent<OneBook>().myBookInfo = bookInfo;
                        go.GetComponent<OneBook>().ClickEvent = OnClickOneBook;
                        // The search style makes Start fill the name, author, publisher, heat and
                        // stars.
                        go.GetComponent<OneBook>().bookStyle = BookStyle.SearchStyle;
                        //不需要显示下载相关图标
                        go.GetComponent<OneBook>().downloadImage.SetActive(false);
                        go.GetComponent<OneBook>().updateImage.SetActive(false);
                        books.Add(go.GetComponent<OneBook>());
                        // Each book's info is passed to MainManager as soon as its item exists.
                        MainManager.Instance.StoreCheckSetBookState(bookInfo);
                    }
                }
                // Covers are requested once, for the whole list, after the loop.
                GetBookImage(books);

            }
        }
    }

    /// <summary>
    /// 书城返回按钮
    /// </summary>
    public void ReCheckSetBook()
    {
        foreach (var item in myShopBook)
        {
            MainManager.Instance.StoreCheckSetBookState(item.myBookInfo);
        }
    }
    /// <summary>
    /// 出版社书籍的返回按钮
    /// </summary>
    public void ReCheckPulisherBook()
    {
        foreach (var item in myPublisherBook)
        {
            MainManager.Instance.StoreCheckSetBookState(item.myBookInfo);
        }
    }
    /// <summary>
    /// 出版社
    /// </summary>
    void CheckBookPulisher()
    {
        // A plain GET with no form, unlike the full-list request.
        WWW www = new WWW(MainManager.myPulisherUrl);
        StartCoroutine(WaitForPulisherBook(www, bookPublisherRoot, myPublisherBook));
    }

    IEnumerator WaitForPulisherBook(WWW www, Transform root, List<OneBook> books)
    {
        yield return www;
        // A second fetch started before the first reply filled the list adds nothing.
        if (books.Count > 0)
        {
            yield break;
        }
        if (www.error != null)
        {
            print("failed to requet" + www.error);
        }
        else if (www.isDone)
        {
            print("www.text：" + www.text);
            PulisherData publisherData = MainManager.Instance.myDecoder.JsonPulisherDecoder(www.text);
            if (!publisherData.bizSucc)
            {
                print("服务器请求报错：" + publisherData.errMsg);
            }
            else
            {
                // Each non-null key gets a header and a holder for its books; an empty key is
                // shown under the no-publisher name.
                foreach (string key in publisherData.obj.Keys)
                {

                    if (publisherData.obj[key] != null)
                    {

                        GameObject go = Instantiate(publisher, root);//绑定出版社组件
                        GameObject holder = Instantiate(publisherContentHolder, root);//出版社内容
                        if (key != string.Empty)
                            go.GetComponent<PublisherState>().SetName(key);
                        else
                            go.GetComponent<PublisherState>().SetName("无出版社");

                        // The value is read as an ArrayList whose entries are Hashtables; entries
                        // without a bookId lose their item as in the full list.
                        foreach (Hashtable hashtable in publisherData.obj[key] as ArrayList)
                        {
                            print("书籍列表：" + hashtable["bookName"]);

                            GameObject bookObj = Instantiate(oneBookPre, holder.transform);
                            BookInfo bookInfo = new BookInfo();
                            bookInfo.bookId = (string)hashtable["bookId"];
                            bookInfo.bookName = (string)hashtable["bookName"];
                            bookInfo.bookPublish = (string)hashtable["bookPublish"];
                            bookInfo.bookImg = (string)hashtable["bookImg"];
                            bookInfo.bookSize = (string)hashtable["bookSize"];
                            bookInfo.recommendationDegree = int.Parse((string)hashtable["heat"]);
                            bookInfo.author = (string)hashtable["author"];
                            bookInfo.bookDes = (string)hashtable["bookDes"];
                            //书详情
                            bookInfo.heatCount = (string)hashtable["heat"];
                            bookInfo.pricePoint = (string)hashtable["price"];
                            bookInfo.contentIntro = (string)hashtable["contentIntro"];
                            bookInfo.authorIntro = (string)hashtable["authorIntro"];
                            bookInfo.courseOutline = (string)hashtable["courseOutline"];
                            bookInfo.downloadUrl = (string)hashtable["downloadUrl"];
                            print("bookId:" + bookInfo.bookId);
                            if (bookInfo.bookId != null)
                            {
                                if (!MainManager.Instance.shopBookInfoList.ContainsKey(bookInfo.bookId))
                                {
                                    MainManager.Instance.shopBookInfoList.Add(bookInfo.bookId, bookInfo);
                                }
                            }
                            else
                            {
                                Destroy(bookObj);
                                continue;
                            }

                            bookObj.GetComponent<OneBook>().myBookInfo = bookInfo;
                            bookObj.GetComponent<OneBook>().ClickEvent = OnClickOneBook;
                            bookObj.GetComponent<OneBook>().bookStyle = BookStyle.SearchStyle;
                            //不需要显示下载相关图标
                            bookObj.GetComponent<OneBook>().downloadImage.SetActive(false);
                            bookObj.GetComponent<OneBook>().updateImage.SetActive(false);
                            books.Add(bookObj.GetComponent<OneBook>());
                            MainManager.Instance.StoreCheckSetBookState(bookInfo);
                        }

                        //将toggle和本地书籍的容器绑定关联
                        go.GetComponent<Toggle>().onValueChanged.AddListener((bool isOn) => {
                            holder.SetActive(isOn);               
                        });
                        publisherTolggles.Add(go.GetComponent<Toggle>());
                    }
                }

       
                GetBookImage(books);
            }
        }
        // Runs even after an error or failed reply. Turning a toggle off fires its listener only
        // if it was on, which hides that holder.
        yield return new WaitForSeconds(0.1f);
        SetToggleOff();

    }

    /// <summary>
    /// Same lazy load as OnEnter, without restarting cover loads.
    /// </summary>
    public void StoreBookClick()
    {
        if (myShopBook.Count == 0)
        {
            CheckBookStore();
        }
        else
        {
            ReCheckSetBook();
        }
    }
    /// <summary>
    /// 将toogle全部设置为false
    /// </summary>
    public void SetToggleOff()
    {
        // Leaves every publisher collapsed.
        foreach (var item in publisherTolggles)
        {
            item.isOn = false;
        }
    }

    /// <summary>
    /// Fetches publisher books on the first call and only refreshes their state afterwards.
    /// </summary>
    public void PulisherBookClick()
    {
        if (myPublisherBook.Count == 0)
        {
            CheckBookPulisher();
        }
        else
        {
            ReCheckPulisherBook();

        }
    }
    void GetBookImage(List<OneBook> _books)
    {
        // The list is handed to BookDataManager, whose coroutines OnExit stops.
        Singleton<BookDataManager>.Instance.SetAsyncImage(_books);
    }

    /// <summary>
    /// 设置书籍的状态
    /// </summary>
    /// <param name="_oneBook"></param>
    public void SetBookStateIcon(OneBook _oneBook)
    {
        //未命名 0 未下载、未解压 1 已下载、已解压 2 有更新
        if (_oneBook.myBookInfo.bookState == BookState.NotDownload)
        {
            // NotDownload shows the download icon and Localized shows neither; any other state
            // shows the update icon.
            _oneBook.downloadImage.SetActive(true);
            _oneBook.updateImage.SetActive(false);
        }
        else if (_oneBook.myBookInfo.bookState == BookState.Localized)
        {
            _oneBook.downloadImage.SetActive(false);
            _oneBook.updateImage.SetActive(false);
        }
        else
        {
            _oneBook.downloadImage.SetActive(false);
            _oneBook.updateImage.SetActive(true);
        }
    }

    public void UpdateAllBookState()
    {
        // Covers only myShopBook, the same as ReCheckSetBook; publisher items are refreshed by
        // ReCheckPulisherBook.
        foreach (var item in myShopBook)
        {
            MainManager.Instance.StoreCheckSetBookState(item.myBookInfo);
        }
    }

    public override void OnExit(string nextState)
    {
        // Stops every coroutine running on the BookDataManager instance, not only the cover loads
        // started here.
        Singleton<BookDataManager>.Instance.StopAllCoroutines();
        // bookshopPanel is left active for the next visit.
        bookshopPanel.SetActive(true);
        gameObject.SetActive(false);
    }

    void Update()
    {
        // Escape acts like the bookrack button.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Onclick_BookrackBtn();
        }
    }

    void Onclick_BookrackBtn()
    {
        UIFSM.Trigger("BookrackBook");

    }

    /// <summary>
    /// Fetches full details for the tapped book by posting its id and the user id to
    /// MainManager.oneBookInfo.
    /// </summary>
    public void OnClickOneBook(string bookId, string userId)
    {

        WWWForm form = new WWWForm();
        form.AddField("bookId", bookId);
        form.AddField("userId", userId);

        WWW www = new WWW(MainManager.oneBookInfo, form);

        StartCoroutine(WaitOneBookInfo(www, bookId));
    }

    IEnumerator WaitOneBookInfo(WWW www, string bookId)
    {
        yield return www;
        if (www.error != null)
        {
            print("failed to requet" + www.error);
        }
        else if (www.isDone)
        {
            print("www.text：" + www.text);
            BookInfo newBookInfo = new BookInfo();
            ReturnData returnData = MainManager.Instance.myDecoder.JsonSimpleDecoder(www.text);
            if (!returnData.bizSucc)
            {
                print("服务器请求报错：" + returnData.errMsg);
            }
            else
            {
                if (returnData.obj != null)
                {
                    // curBookId is set as soon as a reply with data arrives, before the fields are
                    // read.
                    MainManager.Instance.curBookId = bookId;

                    newBookInfo.bookId = (string)returnData.obj["bookId"];
                    newBookInfo.bookName = (string)returnData.obj["bookName"];
                    newBookInfo.bookPublish = (string)returnData.obj["bookPublish"];
                    newBookInfo.bookImg = (string)returnData.obj["bookImg"];
                    newBookInfo.bookSize = (string)returnData.obj["bookSize"];
                    newBookInfo.recommendationDegree = int.Parse((string)returnData.obj["heat"]);
                    newBookInfo.author = (string)returnData.obj["author"];
                    newBookInfo.bookDes = (string)returnData.obj["bookDes"];
                    //书详情
                    newBookInfo.heatCount = (string)returnData.obj["heat"];
                    newBookInfo.pricePoint = (string)returnData.obj["price"];
                    newBookInfo.contentIntro = (string)returnData.obj["contentIntro"];
                    newBookInfo.authorIntro = (string)returnData.obj["authorIntro"];
                    newBookInfo.courseOutline = (string)returnData.obj["courseOutline"];
                    newBookInfo.downloadUrl = (string)returnData.obj["downloadUrl"];
                    // "buy" and "collect" are unboxed as bool, which throws if the reply holds
                    // another type.
                    newBookInfo.alreadyBuy = (bool)returnData.obj["buy"];
                    newBookInfo.collect = (bool)returnData.obj["collect"];

                    // The state is checked on newBookInfo first; curBookInfo is then built from
                    // it, so it carries that state.
                    MainManager.Instance.CheckSetBookState(newBookInfo);

                    MainManager.Instance.curBookInfo = new BookInfo(newBookInfo);
                    UnitySingleton<UIManager>.Instance.myBookDetailUIState.lastUI = 2;
                    UIFSM.Trigger("SelectBook");
                }
            }
        }
    }

    /// <summary>
    /// The id is not used; this only fires SelectBook.
    /// </summary>
    public void SelectBook(string id)
    {
        UIFSM.Trigger("SelectBook");
    }

    public void Onclick_StoreBtn()
    {
        UIFSM.Trigger("GoBookStore");

    }

    public void Onclick_UserBtn()
    {
        UIFSM.Trigger("GoBookUser");

    }

    public void Onclick_HomePageBtn()
    {
        UIFSM.Trigger("GoHomePage");

    }

    public void DropdownValueChange(int _value)
    {
    }
    public void Change_Search()
    {
        UIFSM.Trigger("SearchBook");
    }

    public void Onclick_SchoolBook()
    {
        UIFSM.Trigger("SchoolBook");
    }

    /// <summary>
    /// Destroys every item in the list and then empties it.
    /// </summary>
    void CleanBookList(List<OneBook> _bookList)
    {
        foreach (OneBook book in _bookList)
        {
            Destroy(book.gameObject);
        }
        _bookList.Clear();
    }
}
