/*
 * Runs the home page as one state of the shared UI state machine, shown by OnEnter and hidden by
 * OnExit. The newest and hottest book lists are each fetched once from the server into OneBook
 * cards. Later entries or clicks only recheck the cached cards' download states through
 * MainManager. Covers load through BookDataManager, whose coroutines OnExit stops and OnEnter
 * restarts for cards still showing the loading picture. Clicking a card posts for the book's full
 * details, stores them in MainManager and pushes the book detail state.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class HomePageState : UGUIStateBehavier
{
    /// <summary>
    ///	游戏首页按钮
    /// </summary>
	public Button bookTrackBt, storeBtn, perCenterBtn;
    public GameObject oneBookPre;
    public Transform newestBookRecommendedRoot;
    public Transform hotestBookRecommendedRoot;

    /// <summary>
    /// Time of the last Escape press that showed the exit tip.
    /// </summary>
    private float lastClickTime;

    /// <summary>
    /// Cards built from each server list. An empty list means not fetched yet, which the entry and
    /// button handlers test to choose between fetching and rechecking.
    /// </summary>
    private List<OneBook> myNewestShopBook = new List<OneBook>();
    private List<OneBook> myHotestShopBook = new List<OneBook>();

    void Awake()
	{
		Init (Singleton<StateMachineManager>.Instance.UIFSM);
		// Five events move on with Enter, while PersonalEnter and SelectBook use Push. SelectBook
		// is fired by WaitOneBookInfo once a book's details arrive.
		UIFSM.State ("HomePageState")
			.On ("Bookrack").Enter ("BookMainUIState")
            .On("Login").Enter("LoginUIState")
            .On("GoBookStore").Enter("StoreUIState")
            .On("GoBookUser").Enter("UserUIState")
            .On("Teaching").Enter("FirstTeaching")

            .On("PersonalEnter").Push("PersonalCenterState")
			.On ("SelectBook").Push ("BookDetailUIState");
				
		bookTrackBt.onClick.AddListener (Onclick_BookrackBtn);
		storeBtn.onClick.AddListener (Onclick_StoreBtn);
        perCenterBtn.onClick.AddListener(PersonalEnterButtonClick);

        // Starts hidden until the state machine enters HomePageState.
        gameObject.SetActive (false);
	}

	void Start()
	{

	}

    void Update()
    {
        // Update runs only while the home page is active. Two presses less than one second apart
        // quit: a press at 10.0 records 10.0 and shows the tip, then one at 10.6 quits, but one at
        // 11.2 would record 11.2 and show the tip again.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (Time.time - lastClickTime < 1)
            {
                Application.Quit();
            }
            else
            {
                lastClickTime = Time.time;
                UnitySingleton<UIManager>.Instance.myTipsPnael.ShowTip("再按一次返回退出应用");
            }
        }
    }

    public override void OnEnter(string prevState)
	{
		gameObject.SetActive (true);
        Debug.Log("enter");
        // Only the newest list is fetched on entry. Once filled, it is not fetched again, and only
        // the download states of its books are rechecked.
        if (myNewestShopBook.Count == 0)
        {
            CheckBookStore(MainManager.newestBooks, newestBookRecommendedRoot, myNewestShopBook);
        }
        else
        {
            ReCheckSetBook(myNewestShopBook);
        }
        // Cover loads stopped on leaving start again for the books still showing the loading
        // picture.
        Sprite loading = Singleton<BookDataManager>.Instance.loadingPic;
        // Comparing sprites picks out cards whose cover load never finished, for example because
        // OnExit stopped it.
        GetBookImage(myNewestShopBook.FindAll(book => book.bookImg.sprite == loading));
        GetBookImage(myHotestShopBook.FindAll(book => book.bookImg.sprite == loading));
    }

    public override void OnExit(string nextState)
	{
        // Stops every coroutine on the shared BookDataManager, ending cover loads in progress.
        Singleton<BookDataManager>.Instance.StopAllCoroutines();
        // Deactivating also stops this behaviour's own coroutines, so a list reply still pending
        // is dropped and that list stays empty, to be fetched again later.
        gameObject.SetActive (false);
	}

    /// <summary>
    /// Re-evaluates each cached card's download state through MainManager without asking the server
    /// again.
    /// </summary>
    public void ReCheckSetBook(List<OneBook> books)
    {
        foreach (OneBook oneBook in books)
        {
            UnitySingleton<MainManager>.Instance.StoreCheckSetBookState(oneBook.myBookInfo);
        }
    }

    private void CheckBookStore(string url,Transform trans, List<OneBook> books)
	{
		WWW www = new WWW(url);

		StartCoroutine(WaitForBookShop(www, books, trans));
	}

    IEnumerator WaitForBookShop(WWW www,List<OneBook> books,Transform root)
    {
        yield return www;
        // A second fetch started before the first reply filled the list adds nothing.
        if (books.Count > 0)
        {
            yield break;
        }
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
                foreach(Hashtable tem in _data.listObject)
                {
                    if (tem != null)
                    {
                        Debug.Log("书籍列表："+tem["bookName"]);
                        // The card exists before the id check, so an entry without a bookId has
                        // its card destroyed and is left out of books.
                        GameObject tempGame = Instantiate(oneBookPre, root);
                        BookInfo temInfo = new BookInfo();
                        temInfo.bookId = (string)tem["bookId"];
                        temInfo.bookName = (string)tem["bookName"];
                        temInfo.bookPublish = (string)tem["bookPublish"];
                        temInfo.bookImg = (string)tem["bookImg"];
                        temInfo.bookSize = (string)tem["bookSize"];
                        // heat must be an integer string: it is parsed here and also kept as text
                        // in heatCount. If int.Parse throws, the coroutine ends with the earlier
                        // cards in books but without the cover call below.
                        temInfo.recommendationDegree = int.Parse((string)tem["heat"]);
                        temInfo.author = (string)tem["author"];
                        temInfo.bookDes = (string)tem["bookDes"];
                        temInfo.heatCount = (string)tem["heat"];
                        temInfo.pricePoint = (string)tem["price"];
                        temInfo.contentIntro = (string)tem["contentIntro"];
                        temInfo.authorIntro = (string)tem["authorIntro"];
                        temInfo.courseOutline = (string)tem["courseOutline"];
                        temInfo.downloadUrl = (string)tem["downloadUrl"];
                        Debug.Log("bookId:"+temInfo.bookId);
                        if (temInfo.bookId == null)
                        {
                            Destroy(tempGame);
                            continue;
                        }
                        // Only the first BookInfo per bookId enters MainManager's shop table; a
                        // repeated id still gets its own card.
                        if (!UnitySingleton<MainManager>.Instance.shopBookInfoList.ContainsKey(temInfo.bookId))
                        {
                            UnitySingleton<MainManager>.Instance.shopBookInfoList.Add(temInfo.bookId,temInfo);
                        }
                        tempGame.GetComponent<OneBook>().myBookInfo = temInfo;
                        tempGame.GetComponent<OneBook>().ClickEvent = OnClickOneBook;
                        tempGame.GetComponent<OneBook>().bookStyle = BookStyle.SearchStyle;
                        tempGame.GetComponent<OneBook>().downloadImage.SetActive(false);
                        tempGame.GetComponent<OneBook>().updateImage.SetActive(false);
                        books.Add(tempGame.GetComponent<OneBook>());

                        UnitySingleton<MainManager>.Instance.StoreCheckSetBookState(temInfo);
                    }
                }
                // Covers start once, for the whole list, after every card is built.
                GetBookImage(books);
            }


        }
    }

    /// <summary>
    /// Set as each card's ClickEvent; sends bookId and userId as form fields in a POST to the
    /// single-book endpoint.
    /// </summary>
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
                    // heat must parse as an integer, and buy and collect below are unboxed as
                    // bool; if any of these throws, the detail state is not opened.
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

                    // curBookInfo and lastUI are set before SelectBook pushes BookDetailUIState;
                    // MyViewUIState sends 4 where this sends 2.
                    UnitySingleton<MainManager>.Instance.curBookInfo = new BookInfo(newBookInfo);
                    UnitySingleton<UIManager>.Instance.myBookDetailUIState.lastUI = 2;
                    UIFSM.Trigger("SelectBook");
                }
            }
        }
    }


    void GetBookImage(List<OneBook> _books)
    {
        Singleton<BookDataManager>.Instance.SetAsyncImage(_books);
    }

    /// <summary>
    /// Same fetch-once rule as OnEnter, for the newest list.
    /// </summary>
    public void NewestButtonClick()
    {
        if (myNewestShopBook.Count == 0)
        {
            CheckBookStore(MainManager.newestBooks, newestBookRecommendedRoot, myNewestShopBook);
        }
        else
        {
            ReCheckSetBook(myNewestShopBook);
        }
    }


    /// <summary>
    /// The hottest list is fetched only from this click, never on entry, so its root holds no cards
    /// until the first click.
    /// </summary>
    public void HotestButtonClick()
    {
        if (myHotestShopBook.Count == 0)
        {
            CheckBookStore(MainManager.hotestBooks, hotestBookRecommendedRoot, myHotestShopBook);
        }
        else
        {
            ReCheckSetBook(myHotestShopBook);
        }
    }

    void Onclick_BookrackBtn()
	{
		UIFSM.Trigger ("Bookrack");
	}

    public void Onclick_StoreBtn()
    {
        // Visitors get the login UI flagged to show; both branches then fire GoBookStore, which
        // enters StoreUIState.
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

    public void PersonalEnterButtonClick()
    {
        UIFSM.Trigger("PersonalEnter");
    }

	public void GotoLogin()
	{
		UIFSM.Trigger("Login");
	}
}
