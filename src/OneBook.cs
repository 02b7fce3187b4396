/*
 * Displays one book item and reports taps on it. The owning screen sets myBookInfo, bookStyle and
 * the delegates right after Instantiate, before Start runs. Start then fills the texts that match
 * bookStyle, and OnImageLoadEnd greys the cover in the bookbag style.
 */
using UnityEngine;
using UnityEngine.UI;

public class OneBook : MonoBehaviour
{
    //书籍点击事件(推出书城页面)
    public delegate void ButtonDelegate(string bookId, string userId);
    public ButtonDelegate ClickEvent;
    //书籍选择触发事件（添加)
    public delegate void SelectDelegate(OneBook book);
    public SelectDelegate SelectEvent;

    public Text bookName;

    //书城样式
    public Text bookAuthor;
    public Text publisher;
    public Text popularityCount;
    public Image bookImg;//书籍图标
    public GameObject activeGo;
    public GameObject duihao;
    public GameObject downloadImage;
    public GameObject updateImage;
    public Image recommendationDegreeStar;

    public BookInfo myBookInfo;
    public bool isSelected;
    public int bookState;//0未下载解压张1下载解压

    public int bookStyle;//调用该组件的地方，1书包，2书城，3本地书籍选择

    // Use this for initialization
    void Start()
    {
        // activeGo is tested first, so items without one skip the activity flag.
        if (activeGo && myBookInfo.activity)
        {
            activeGo.SetActive(true);
        }
        // Set Book Detail
        if (bookStyle == 1)
        {
            if (bookAuthor)
            {
                bookAuthor.text = "作者：" + myBookInfo.author;
            }
            if (publisher)
            {
                // Publisher names longer than 6 characters are cut to the first 6 plus "...". A
                // 9-character name shows 6 characters and the dots; a name of 6 or fewer shows
                // whole.
                publisher.text = "出版社：" + (myBookInfo.bookPublish.Length > 6 ? myBookInfo.bookPublish.Substring(0, 6) + "..." : myBookInfo.bookPublish);
            }
        }
        else if (bookStyle == BookStyle.SearchStyle)
        {
            bookName.text = myBookInfo.bookName;
            if (bookAuthor)
            {
                bookAuthor.text = "作者：" + myBookInfo.author;
            }
            if (publisher)
            {
                publisher.text = "出版社：" + myBookInfo.bookPublish;
            }
            if (popularityCount)
            {
                popularityCount.text = myBookInfo.heatCount;
            }
            if (recommendationDegreeStar)
            {
                // The star bar is 29 units wide per star, with the degree clamped to 0–5: a degree
                // of 3 gives 87, 7 gives 145 and -1 gives 0.
                recommendationDegreeStar.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 29 * Mathf.Clamp(myBookInfo.recommendationDegree, 0, 5));
            }
        }
    }

    public void OnImageLoadEnd()
    {
        //书包
        if (bookStyle == 1)
        {
            // Covers of books in the NotDownload or _DownloadedButOld state are drawn at half
            // brightness with full alpha.
            if (myBookInfo.bookState == BookState.NotDownload || myBookInfo.bookState == (int)BookStateTag._DownloadedButOld)
            {
                bookImg.color = new Color(0.5f, 0.5f, 0.5f, 1);
            }
        }
    }

    #region 在这里控制点击事件的响应
    public void OnClickOneBook()
    {
        // Both delegates are null-checked, so an item may carry either, both or neither.
        // StoreUIState sets ClickEvent, and LocalBookPanel sets SelectEvent.
        if (ClickEvent != null)
            ClickEvent(myBookInfo.bookId, MainManager.Instance.myUser.userId);
        if (SelectEvent != null)
            SelectEvent(this);
    }

    #endregion
}
