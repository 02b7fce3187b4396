/*
 * Searches books by the typed text and lists the results as instances of a book prefab under
 * bookSearchRoot. Onclick_SearchBook posts the text to the search URL, and WaitForSearch decodes
 * the reply. WaitForSearch then replaces the previous entries and builds a BookInfo for each
 * result. It sets each entry's state icon and starts loading covers through BookDataManager.
 * Clicking an entry stores that book as current and pushes the detail screen. Leaving the state
 * stops cover loads and destroys every entry.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


public class SearchUIState : UGUIStateBehavier {
    public Transform bookSearchRoot;            	//搜索的书籍根目录

    public Text searchInput;                    	// 输入搜索的Input

    public Button searchBtn;                    	//搜索按钮

    public GameObject oneBookPre;                    //	搜索的书籍预制体
    public GameObject resultImg;                    //	无搜索结果样式
    private List<OneBook> searchBook = new List<OneBook>();  //存储搜索的书籍

    void Awake()
    {
        Init(StateMachineManager.Instance.UIFSM);
        // Back pops to the previous state, while SelectBook pushes the detail screen rather than
        // replacing this state.
        UIFSM.State("SearchUIState").On("BookrackBook").Enter("BookMainUIState").On("Back").Pop()
            .On("SelectBook").Push("BookDetailUIState");

        gameObject.SetActive(false);
    }
    public override void OnEnter(string prevState)
    {
        gameObject.SetActive(true);
    }

    public override void OnExit(string nextState)
    {
        // This stops every coroutine on BookDataManager before the entries whose covers they would
        // set are destroyed.
        BookDataManager.Instance.StopAllCoroutines();           //停止异步读取图片，清除可能的图片混乱
        CleanBookList(searchBook);
        resultImg.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }

    void Update()
    {
    }


    public void Onclick_SearchBook()
    {
        // Empty text sends nothing, so the current list stays.
        if (searchInput.text != string.Empty)
        {
            WWWForm form = new WWWForm();
            form.AddField("searchValue", searchInput.text);
            form.AddField("type", "book");

            //数据统计埋点
            DataStatisticsManager.Instance.UploadSearchRecord(searchInput.text, "1");

            WWW www = new WWW(MainManager.searchBooks, form);
            StartCoroutine(WaitForSearch(www));
        }
    }

    IEnumerator WaitForSearch(WWW www)
    {
        yield return www;
        if (www.error == null)
        {
            Debug.Log("www.text：" + www.text);

            BookListData booklistdata = UnitySingleton<MainManager>.Instance.myDecoder.BookListDecoder(www.text);

            // On a server-reported failure only the log line is written, and the previous list
            // stays on screen.
            if (!booklistdata.bizSucc)
            {
                Debug.Log("服务器请求报错：" + booklistdata.errMsg);
            }
            else
            {
                // The previous results are destroyed before new ones are added, so repeated
                // searches do not stack; their pending cover loads are stopped first, as on exit.
                BookDataManager.Instance.StopAllCoroutines();
                CleanBookList(searchBook);
                // An empty result list shows resultImg; otherwise resultImg is hidden.
                if (booklistdata.listObject.Count > 0)
                {
                    resultImg.gameObject.SetActive(false);
                    //成功 请求到后台的书籍列表
                    foreach (Hashtable book in booklistdata.listObject)
                    {
                        // Null entries are skipped.
                        if (book != null)
                        {
                            Debug.Log("搜索书籍结果：" + book["bookName"]);

                            GameObject bookObj = Instantiate(oneBookPre, bookSearchRoot);
                            BookInfo oneBookInfo = new BookInfo();


                            //赋值
                            oneBookInfo.bookId = (string)book["bookId"];
                            oneBookInfo.bookName = (string)book["bookName"];
                            oneBookInfo.bookPublish = (string)book["bookPublish"];
                            oneBookInfo.bookImg = (string)book["bookImg"];
                            oneBookInfo.bookSize = (string)book["bookSize"];
                            // heat is parsed to an int for recommendationDegree and also kept as
                            // text in heatCount. int.Parse throws on text that is not a number.
                            oneBookInfo.recommendationDegree = int.Parse((string)book["heat"]);
                            oneBookInfo.author = (string)book["author"];
                            oneBookInfo.bookDes = (string)book["bookDes"];
                            oneBookInfo.heatCount = (string)book["heat"];
                            oneBookInfo.pricePoint = (string)book["price"];
                            oneBookInfo.contentIntro = (string)book["contentIntro"];
                            oneBookInfo.authorIntro = (string)book["authorIntro"];
                            oneBookInfo.courseOutline = (string)book["courseOutline"];
                            oneBookInfo.downloadUrl = (string)book["downloadUrl"];

                            bookObj.GetComponent<OneBook>().myBookInfo = oneBookInfo;
                            bookObj.GetComponent<OneBook>().bookStyle = BookStyle.SearchStyle;
                            // The lambda captures this iteration's oneBookInfo, so each entry
                            // opens its own book. The bookId and userId it is given are ignored.
                            bookObj.GetComponent<OneBook>().ClickEvent = (bookId, userId) => OnClickOneBook(oneBookInfo);
                            searchBook.Add(bookObj.GetComponent<OneBook>());

                            //设置书籍状态
                            UnitySingleton<MainManager>.Instance.CheckSetBookState(oneBookInfo);
                            SetBookStateIcon(bookObj.GetComponent<OneBook>());


                        }
                    }

                    //为一本书开启图片异步更新的协同
                    GetBookImage(searchBook);

                }
                else
                {
                    resultImg.gameObject.SetActive(true);
                }

            }

        }
        else
        {
            Debug.Log("failed to requet" + www.error);
        }
    }

    public void OnClickBack()
    {
        UIFSM.Trigger("Back");
    }

    public void OnClickOneBook(BookInfo _bookinfo)
    {
        UnitySingleton<MainManager>.Instance.curBookId = _bookinfo.bookId;
        // Sets lastUI on the detail screen before the SelectBook push.
        UnitySingleton<MainManager>.Instance.curBookInfo = new BookInfo(_bookinfo);
        UnitySingleton<UIManager>.Instance.myBookDetailUIState.lastUI = 3;

        UIFSM.Trigger("SelectBook");
    }

    //异步获得一本书的封面
    private void GetBookImage(List<OneBook> _books)
    {
        BookDataManager.Instance.SetAsyncImage(_books);
    }

    //设置书籍状态
    public void SetBookStateIcon(OneBook _oneBook)
    {
        // NotDownload shows the download icon, Localized shows neither icon, and any other state
        // shows the update icon.
        if (_oneBook.myBookInfo.bookState == BookState.NotDownload)
        {
            _oneBook.downloadImage.SetActive(true);
            _oneBook.updateImage.SetActive(false);
            return;
        }
        if (_oneBook.myBookInfo.bookState == BookState.Localized)
        {
            _oneBook.downloadImage.SetActive(false);
            _oneBook.updateImage.SetActive(false);
            return;
        }
        _oneBook.downloadImage.SetActive(false);
        _oneBook.updateImage.SetActive(true);
    }

    //刷新所有书的状态
    public void UpdateAllBookState()
    {
        // Re-reads each entry's state and refreshes its icon.
        foreach (OneBook book in searchBook)
        {
            UnitySingleton<MainManager>.Instance.CheckSetBookState(book.myBookInfo);
            SetBookStateIcon(book.GetComponent<OneBook>());
        }
    }

    //清楚书列表
    private void CleanBookList(List<OneBook> _bookList)
    {
        foreach (OneBook book in _bookList)
        {
            Destroy(book.gameObject);
        }
        // The list is cleared after the destroys, so it holds no destroyed entries.
        _bookList.Clear();
    }

}
