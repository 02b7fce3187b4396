/*
 * Runs the personal center's recent-view panel as a UI state. The recently viewed list is fetched
 * once from myViewUrl, while the collection list is cleared and fetched again on every
 * CollectButtonClick. Both requests add the current user id to the query and build OneBook cards
 * through WaitForBookShop, registering new ids in MainManager's shop table and loading covers
 * through BookDataManager, which OnExit stops and OnEnter restarts. Clicking a card posts for the
 * full book details, stores them in MainManager and pushes the book detail state. Escape and the
 * back button both fire BackToUser.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class MyViewUIState : UGUIStateBehavier
{
    public Button backButton;
    /// <summary>
    /// 个人中心最近预览模块
    /// </summary>
    public GameObject oneBookPre;

    /// <summary>
    /// Parents for the recent-view cards and the collection cards respectively.
    /// </summary>
    public Transform bookRecommendedRoot;

    public Transform bookCollectRoot;

    /// <summary>
    /// myShopBook is filled once and then only rechecked; myCollectBook is emptied and refilled by
    /// each collection click.
    /// </summary>
    private List<OneBook> myShopBook = new List<OneBook>();
    private List<OneBook> myCollectBook = new List<OneBook>();

    void Awake()
    {
        Init(Singleton<StateMachineManager>.Instance.UIFSM);
        // SelectBook pushes BookDetailUIState and BackToUser pops; these are the only events
        // registered for this state.
        UIFSM.State("MyViewUIState")
            .On("SelectBook").Push("BookDetailUIState")
           .On("BackToUser").Pop();

        backButton.onClick.AddListener(OnBackButtonClick);
        gameObject.SetActive(false);
    }

    public override void OnEnter(string prevState)
    {
        gameObject.SetActive(true);
        if (myShopBook.Count == 0)
        {
            CheckBookStore(MainManager.myViewUrl, bookRecommendedRoot, myShopBook);
        }
        else
        {
            ReCheckSetBook(myShopBook);
        }
        // Cover loads stopped on leaving start again for the books still showing the loading
        // picture.
        Sprite loading = Singleton<BookDataManager>.Instance.loadingPic;
        GetBookImage(myShopBook.FindAll(book => book.bookImg.sprite == loading));
        GetBookImage(myCollectBook.FindAll(book => book.bookImg.sprite == loading));

    }

    public override void OnExit(string nextState)
    {
        // Stops the cover loads on the shared BookDataManager; deactivating the panel then also
        // stops this behaviour's pending list and detail requests.
        Singleton<BookDataManager>.Instance.StopAllCoroutines();
        gameObject.SetActive(false);
    }

    private void CheckBookStore(string url,Transform trans,List<OneBook> books)
    {
        // Both lists are requested per user, with the id appended as a query parameter to url.
        WWW www = new WWW(url + "?userId=" + UnitySingleton<MainManager>.Instance.myUser.userId);


        StartCoroutine(WaitForBookShop(www,books,trans));
    }


    private void UpdateBookStore()
    {

    }

    IEnumerator WaitForBookShop(WWW www, List<OneBook> books, Transform root)
    {
        yield return www;
        if (www.error != null)
        {
            Debug.Log("failed to requet" + www.error);
        }
        else if (www.isDone)
        {
            Debug.Log("www.text：" + www.text);

            BookListData _data = UnitySingleton<MainManager>.Instance.myDecoder.BookListDecoder(www.text);
            if (!_data.bizSucc)
            {
                Debug.Log("服务器请求报错：" + _data.errMsg);
            }
            else
            {
                Debug.Log("listObject.Count:" + _data.listObject.Count);
                foreach (Hashtable tem in _data.listObject)
                {
                    if (tem != null)
                    {
                        Debug.Log("书籍列表：" + tem["bookName"]);
                        GameObject tempGame = Instantiate(oneBookPre, root);
                        // Only the basic fields are read here; recommendationDegree, price and the
                        // intro texts are left unset, and the full record is fetched when the card
                        // is clicked.
                        BookInfo temInfo = new BookInfo();
                        temInfo.bookId = (string)tem["bookId"];
                        temInfo.bookName = (string)tem["bookName"];
                        temInfo.bookPublish = (string)tem["bookPublish"];
                        temInfo.bookImg = (string)tem["bookImg"];
                        temInfo.bookSize = (string)tem["bookSize"];
                        temInfo.author = (string)tem["author"];
                        temInfo.bookDes = (string)tem["bookDes"];
                        temInfo.heatCount = (string)tem["heat"];
                        temInfo.downloadUrl = (string)tem["downloadUrl"];
                        Debug.Log("bookId:" + temInfo.bookId);
                        // Entries without a book id are not added to books, and their card is removed.
                        if (temInfo.bookId == null)
                        {
                            Destroy(tempGame);
                            continue;
                        }
                        // Only the first BookInfo per id enters MainManager's shop table; a
                        // repeated id still gets its own card.
                        if (!UnitySingleton<MainManager>.Instance.shopBookInfoList.ContainsKey(temInfo.bookId))
                        {
                            UnitySingleton<MainManager>.Instance.shopBookInfoList.Add(temInfo.bookId, temInfo);
                        }
                        tempGame.GetComponent<OneBook>().myBookInfo = temInfo;

                        // Clicking the card runs OnClickOneBook, which loads the full details.
                        tempGame.GetComponent<OneBook>().ClickEvent = OnClickOneBook;
                        tempGame.GetComponent<OneBook>().bookStyle = BookStyle.SearchStyle;

                        tempGame.GetComponent<OneBook>().downloadImage.SetActive(false);
                        tempGame.GetComponent<OneBook>().updateImage.SetActive(false);
                        books.Add(tempGame.GetComponent<OneBook>());

                        UnitySingleton<MainManager>.Instance.StoreCheckSetBookState(temInfo);
                    }
                }
                // Covers start once, for the whole list, after all cards exist.
                GetBookImage(books);
            }
        }
    }

    public void ReCheckSetBook(List<OneBook> books)
    {
        foreach (OneBook oneBook in books)
        {
            UnitySingleton<MainManager>.Instance.StoreCheckSetBookState(oneBook.myBookInfo);
        }
    }

    void GetBookImage(List<OneBook> _books)
    {
        Singleton<BookDataManager>.Instance.SetAsyncImage(_books);
    }

    /// <summary>
    /// Maps a book's state to its icons: NotDownload shows the download icon, Localized shows
    /// neither, and any other state shows the update icon.
    /// </summary>
    public void SetBookStateIcon(OneBook _oneBook)
    {
        if (_oneBook.myBookInfo.bookState == BookState.NotDownload)
        {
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

    /// <summary>
    /// Same recheck as ReCheckSetBook, applied only to the recent-view list.
    /// </summary>
    public void UpdateAllBookState()
    {
        foreach (OneBook oneBook in myShopBook)
        {
            UnitySingleton<MainManager>.Instance.StoreCheckSetBookState(oneBook.myBookInfo);
        }
    }

    void Update()
    {
        // Update runs only while the panel is active, so the back key pops this state only when it
        // is on screen.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            //按下返回键
            OnBackButtonClick();
        }
    }
    void Onclick_BookrackBtn()
    {
        UIFSM.Trigger("BookrackBook");
    }

    public void OnClickOneBook(string bookId,string userId)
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
            Debug.Log("failed to requet" + www.error);
        }
        else if (www.isDone)
        {
            Debug.Log("www.text：" + www.text);
            BookInfo newBookInfo = new BookInfo();
            ReturnData _data = UnitySingleton<MainManager>.Instance.myDecoder.JsonSimpleDecoder(www.text);
            if (!_data.bizSucc)
            {
                Debug.Log("服务器请求报错：" + _data.errMsg);
            }
            else
            {
                if (_data.obj != null)
                {
                    UnitySingleton<MainManager>.Instance.curBookId = bookId;
                    newBookInfo.bookId = (string)_data.obj["bookId"];
                    newBookInfo.bookName = (string)_data.obj["bookName"];
                    newBookInfo.bookPublish = (string)_data.obj["bookPublish"];
                    newBookInfo.bookImg = (string)_data.obj["bookImg"];
                    newBookInfo.bookSize = (string)_data.obj["bookSize"];
                    // heat must be an integer string, and buy and collect must be booleans;
                    // otherwise the parse or cast throws and the detail state is not opened.
                    newBookInfo.recommendationDegree = int.Parse((string)(_data.obj["heat"]));
                    newBookInfo.author = (string)_data.obj["author"];
                    newBookInfo.bookDes = (string)_data.obj["bookDes"];
                    newBookInfo.heatCount = (string)_data.obj["heat"];
                    newBookInfo.pricePoint = (string)_data.obj["price"];
                    newBookInfo.contentIntro = (string)_data.obj["contentIntro"];
                    newBookInfo.authorIntro = (string)_data.obj["authorIntro"];
                    newBookInfo.courseOutline = (string)_data.obj["courseOutline"];
                    newBookInfo.downloadUrl = (string)_data.obj["downloadUrl"];
                    newBookInfo.alreadyBuy = (bool)_data.obj["buy"];
                    newBookInfo.collect = (bool)_data.obj["collect"];
                    UnitySingleton<MainManager>.Instance.CheckSetBookState(newBookInfo);

                    // curBookInfo and lastUI are set before SelectBook pushes the detail state;
                    // HomePageState sends 2 where this sends 4.
                    UnitySingleton<MainManager>.Instance.curBookInfo = new BookInfo(newBookInfo);
                    UnitySingleton<UIManager>.Instance.myBookDetailUIState.lastUI = 4;
                    UIFSM.Trigger("SelectBook");
                }
            }
        }
    }

    /// <summary>
    /// The id argument is not used; the detail state is pushed with whatever curBookInfo
    /// MainManager already holds.
    /// </summary>
    public void SelectBook(string id)
    {
        UIFSM.Trigger ("SelectBook");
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

    private void OnBackButtonClick()
    {
        UIFSM.Trigger("BackToUser");
    }

    /// <summary>
    /// Destroys each card's GameObject, then clears the list so an empty list again means not
    /// loaded.
    /// </summary>
    private void CleanBookList(List<OneBook> _bookList)
    {
        foreach (OneBook oneBook in _bookList)
        {
            Destroy(oneBook.gameObject);
        }
        _bookList.Clear();
    }

    /// <summary>
    /// The first click fetches the recent-view list; later clicks only recheck download states.
    /// </summary>
    public void ViewButtonClick()
    {
        if (myShopBook.Count == 0)
        {
            CheckBookStore(MainManager.myViewUrl, bookRecommendedRoot, myShopBook);
        }
        else
        {
            ReCheckSetBook(myShopBook);
        }
    }

    /// <summary>
    /// Refetches on every click, after removing the previous collection cards, so the collection
    /// shown follows the server's latest reply.
    /// </summary>
    public void CollectButtonClick()
    {
        CleanBookList(myCollectBook);
        CheckBookStore(MainManager.myCollecctUrl, bookCollectRoot, myCollectBook);
    }
}
