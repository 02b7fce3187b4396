/*
 * Lists the books a user has unlocked with redeem codes and lets them redeem new codes. Entering
 * the state clears the previous book objects and requests the list, building one OneBook prefab
 * instance per entry and then loading all their cover images in one call. Clicking a book fetches
 * its full record, stores it in MainManager and moves to the detail state. Redeeming posts the
 * code; on success the returned book id is added to the user's books, after which the list is
 * reloaded and the panel hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
public class SchoolDistrictUIState : UGUIStateBehavier
{
    public Button backButton;
    public Button showActivePanelBt;
    public Button activeBookBt;
    public Button cancelBt;
    public InputField cdkInput;
    public Transform bookRecommendedRoot;
    public GameObject oneBookPre;
    public GameObject activePanel;
    /// <summary>
    /// Instances currently shown under bookRecommendedRoot; CleanBookList destroys and empties them
    /// before each reload.
    /// </summary>
    private List<OneBook> myShcoolBook = new List<OneBook>();


    void Awake()
    {
        Init(Singleton<StateMachineManager>.Instance.UIFSM);

        // BackToUser is mapped to Pop, and the other two triggers to Push onto the named states.
        UIFSM.State("SchoolDistrictUIState")
            .On("SelectBook").Push("BookDetailUIState")
            .On("ActiveBook").Push("ActiveBookUIState")
            .On("BackToUser").Pop();

        backButton.onClick.AddListener(OnBackButtonClick);
        showActivePanelBt.onClick.AddListener(ShowActivePanel);
        cancelBt.onClick.AddListener(HideActivePanel);
        activeBookBt.onClick.AddListener(ActiveBook);
        gameObject.SetActive(false);
    }

    public override void OnEnter(string prevState)
    {
        gameObject.SetActive(true);
        CheckBookSchool();
    }

    public override void OnExit(string nextState)
    {
        gameObject.SetActive(false);
    }
    public void CheckBookSchool()
    {
        // Clearing first keeps a reload from leaving the earlier instances on screen beside the
        // new ones.
        CleanBookList(myShcoolBook);
        WWW www = new WWW(MainManager.myBookWithcdkUrl + "?userId=" + UnitySingleton<MainManager>.Instance.myUser.userId);
        StartCoroutine(WaitForBookShool(www, bookRecommendedRoot, myShcoolBook));
    }
    IEnumerator WaitForBookShool(WWW www, Transform root, List<OneBook> books)
    {
        yield return www;
        //返回结果
        if (www.error != null)
        {
            Debug.Log("failed to requet" + www.error);
        }
        else if (www.isDone)
        {
            Debug.Log("www.text：" + www.text);

            BookListData returnData = UnitySingleton<MainManager>.Instance.myDecoder.BookListDecoder(www.text);

            if (!returnData.bizSucc)
            {
                Debug.Log("服务器请求报错：" + returnData.errMsg);
            }
            else
            {
                Debug.Log("listObject.Count:" + returnData.listObject.Count);
                foreach (Hashtable p in returnData.listObject)
                {
                    // Null entries are skipped without creating anything.
                    if (p != null)
                    {
                        Debug.Log("书籍列表：" + p["bookName"]);
                        //生成这本书
                        GameObject oneBookController = Instantiate(oneBookPre, root);

                        BookInfo newBookInfo = new BookInfo();

                        newBookInfo.bookId = (string)p["bookId"];
                        newBookInfo.bookName = (string)p["bookName"];
                        newBookInfo.bookPublish = (string)p["bookPublish"];
                        newBookInfo.bookImg = (string)p["bookImg"];
                        newBookInfo.bookSize = (string)p["bookSize"];
                        // heat feeds both the integer recommendationDegree and the string
                        // heatCount; int.Parse throws on a value that is not an integer string,
                        // which ends this coroutine.
                        newBookInfo.recommendationDegree = int.Parse((string)p["heat"]);
                        newBookInfo.author = (string)p["author"];
                        newBookInfo.bookDes = (string)p["bookDes"];
                        newBookInfo.heatCount = (string)p["heat"];
                        newBookInfo.pricePoint = ((string)p["price"]);
                        newBookInfo.contentIntro = ((string)p["contentIntro"]);
                        newBookInfo.authorIntro = (string)p["authorIntro"];
                        newBookInfo.courseOutline = (string)p["courseOutline"];
                        newBookInfo.downloadUrl = (string)p["downloadUrl"];
                        Debug.Log("bookId:" + newBookInfo.bookId);
                        if (newBookInfo.bookId == null)
                        {
                            Destroy(oneBookController);
                            continue;
                        }
                        // Only the first BookInfo seen for an id goes into shopBookInfoList; later
                        // ones still get their own list item but leave the shared entry as it was.
                        if (!UnitySingleton<MainManager>.Instance.shopBookInfoList.ContainsKey(newBookInfo.bookId))
                        {
                            UnitySingleton<MainManager>.Instance.shopBookInfoList.Add(newBookInfo.bookId, newBookInfo);
                        }
                        oneBookController.GetComponent<OneBook>().myBookInfo = newBookInfo;
                        oneBookController.GetComponent<OneBook>().ClickEvent = OnClickOneBook;
                        // Uses the search style and turns both the download and update marks off
                        // before StoreCheckSetBookState is given the same BookInfo.
                        oneBookController.GetComponent<OneBook>().bookStyle = BookStyle.SearchStyle;
                        oneBookController.GetComponent<OneBook>().downloadImage.SetActive(false);
                        oneBookController.GetComponent<OneBook>().updateImage.SetActive(false);
                        books.Add(oneBookController.GetComponent<OneBook>());
                        UnitySingleton<MainManager>.Instance.StoreCheckSetBookState(newBookInfo);
                    }
                }
                // Covers are requested once for the whole list after the loop, not per item.
                GetBookImage(books);
            }
        }
    }
    //跳转图书详情页
    public void OnClickOneBook(string bookId, string userId)
    {
        // The detail request posts bookId and userId; WaitOneBookInfo handles the reply for this
        // bookId.
        WWWForm form = new WWWForm();
        form.AddField("bookId", bookId);
        form.AddField("userId", userId);

        WWW www = new WWW(MainManager.oneBookInfo, form);
        StartCoroutine(WaitOneBookInfo(www, bookId));
    }
    IEnumerator WaitOneBookInfo(WWW www, string bookId)
    {
        yield return www;
        //返回结果
        if (www.error != null)
        {
            Debug.Log("failed to requet" + www.error);
        }
        else if (www.isDone)
        {
            Debug.Log("www.text：" + www.text);

            BookInfo bookInfo = new BookInfo();

            ReturnData returnData = UnitySingleton<MainManager>.Instance.myDecoder.JsonSimpleDecoder(www.text);

            if (!returnData.bizSucc)
            {
                Debug.Log("服务器请求报错：" + returnData.errMsg);
            }
            else if (returnData.obj != null)
            {
                // curBookId is set from the clicked id, while bookInfo.bookId comes from the
                // reply.
                UnitySingleton<MainManager>.Instance.curBookId = bookId;
                bookInfo.bookId = (string)returnData.obj["bookId"];
                bookInfo.bookName = (string)returnData.obj["bookName"];
                bookInfo.bookPublish = (string)returnData.obj["bookPublish"];
                bookInfo.bookImg = (string)returnData.obj["bookImg"];
                bookInfo.bookSize = (string)returnData.obj["bookSize"];
                bookInfo.recommendationDegree = int.Parse((string)returnData.obj["heat"]);
                bookInfo.author = (string)returnData.obj["author"];
                bookInfo.bookDes = (string)returnData.obj["bookDes"];
                bookInfo.heatCount = (string)returnData.obj["heat"];
                bookInfo.pricePoint = ((string)returnData.obj["price"]);
                bookInfo.contentIntro = ((string)returnData.obj["contentIntro"]);
                bookInfo.authorIntro = (string)returnData.obj["authorIntro"];
                bookInfo.courseOutline = (string)returnData.obj["courseOutline"];
                bookInfo.downloadUrl = (string)returnData.obj["downloadUrl"];
                // buy and collect must be booleans in the reply, since these casts unbox them.
                bookInfo.alreadyBuy = (bool)returnData.obj["buy"];
                bookInfo.collect = (bool)returnData.obj["collect"];
                UnitySingleton<MainManager>.Instance.CheckSetBookState(bookInfo);
                // MainManager keeps a copy built by the BookInfo copy constructor, and lastUI is
                // set to 2 before SelectBook moves to the detail state.
                UnitySingleton<MainManager>.Instance.curBookInfo = new BookInfo(bookInfo);
                UnitySingleton<UIManager>.Instance.myBookDetailUIState.lastUI = 2;
                UIFSM.Trigger("SelectBook");
            }
        }
    }
    public void ActiveBook()
    {
        // An empty code shows a tip and sends nothing; whitespace still counts as a code.
        if (cdkInput.text == string.Empty)
        {
            UnitySingleton<UIManager>.Instance.myTipsPnael.ShowTip("请输入你的兑换码！");
        }
        else
        {
            WWWForm form = new WWWForm();
            form.AddField("userId", UnitySingleton<MainManager>.Instance.myUser.userId);
            form.AddField("cdk", cdkInput.text.ToString());
            WWW www = new WWW(MainManager.myActiveBookUrl, form);
            StartCoroutine(WaitActiveBookShool(www));
        }
    }
    IEnumerator WaitActiveBookShool(WWW www)
    {
        yield return www;
        //返回结果
        if (www.error != null)
        {
            Debug.Log("failed to requet" + www.error);
        }
        else if (www.isDone)
        {
            Debug.Log("www.text：" + www.text);

            BookInfo bookInfo = new BookInfo();

            ReturnData returnData = UnitySingleton<MainManager>.Instance.myDecoder.JsonSimpleDecoder(www.text);

            if (!returnData.bizSucc)
            {
                // Failures here show the server's errMsg to the user rather than only logging it.
                UnitySingleton<UIManager>.Instance.myTipsPnael.ShowTip(returnData.errMsg);
            }
            else if (returnData.obj != null)
            {
                // Redeeming the code alone does not add the book; a second request adds the
                // returned bookId to the user's books.
                StartCoroutine(OnBuyOverAddBook((string)returnData.obj["bookId"]));
            }
        }
    }
    IEnumerator OnBuyOverAddBook(string bookId)
    {
        WWWForm form = new WWWForm();
        // The user id is sent only when accountType's numeric value is above zero; otherwise an
        // empty string is sent in its place.
        form.AddField("userId", UnitySingleton<MainManager>.Instance.myUser.accountType > 0 ? UnitySingleton<MainManager>.Instance.myUser.userId : string.Empty);
        form.AddField("bookId", bookId);
        form.AddField("type", 0);
        WWW www = new WWW(MainManager.addMyBooks, form);
        yield return www;

        if (www.error != null)
        {
            Debug.Log("failed to requet" + www.error);
        }
        else if (www.isDone)
        {
            SuccessData result = UnitySingleton<MainManager>.Instance.myDecoder.SuccessDecoder(www.text);
            if (!result.bizSucc)
            {
                UnitySingleton<UIManager>.Instance.myTipsPnael.ShowTip(result.errMsg);
            }
            else
            {
                // On success the list is reloaded so the newly added book appears, then the tip
                // shows and the panel is hidden.
                CheckBookSchool();
                UnitySingleton<UIManager>.Instance.myTipsPnael.ShowTip("激活成功！");
                HideActivePanel();
            }
        }
    }
    public void ShowActivePanel()
    {
        // Opening the panel goes through the ActiveBook transition, while HideActivePanel only
        // deactivates activePanel directly.
        UIFSM.Trigger("ActiveBook");
    }
    public void HideActivePanel()
    {
        activePanel.SetActive(false);
    }
    void GetBookImage(List<OneBook> _books)
    {
        Singleton<BookDataManager>.Instance.SetAsyncImage(_books);
    }
    void OnBackButtonClick()
    {
        UIFSM.Trigger("BackToUser");
    }
    //清理书籍列表
    void CleanBookList(List<OneBook> _bookList)
    {
        // Destroying each item's GameObject and then clearing the list keeps the list and the
        // scene in step.
        foreach (OneBook item in _bookList)
        {
            Destroy(item.gameObject);
        }
        _bookList.Clear();
    }
}
