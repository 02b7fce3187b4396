/*
 * Shows the books kept on the device as selectable items and deletes the chosen ones. Each time
 * the panel is enabled, GenerateBook builds one OneBook item per book: for visitors from the
 * default list filtered by CheckLocalHasBook, otherwise from recentBookList. OnDisable destroys
 * those items and empties both lists, so every showing starts fresh. Item taps come back through
 * OnClickOneBook, which together with BtnSelectAll keeps selectBooks in step and calls
 * CheckAllSelected to refresh the select-all label. BtnDelete removes the selected books on the
 * device for visitors; other accounts first ask the server through NetDeleteBook.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class LocalBookPanel : MonoBehaviour
{
    public Transform bookMyBookRoot;
    public GameObject oneBookPre;
    /// <summary>
    /// Label of the select-all button; CheckAllSelected switches its text between the select-all
    /// and cancel-all wordings.
    /// </summary>
    public Text allSelect;//全选

    /// <summary>
    /// Holds the result of the last CheckAllSelected call; BtnSelectAll reads it to decide whether
    /// to select or clear every item.
    /// </summary>
    bool isAllSelected;
    /// <summary>
    /// Every item built by GenerateBook; deleted books are removed from here as well as destroyed.
    /// </summary>
    List<OneBook> localBooks = new List<OneBook>();
    /// <summary>
    /// Selected items, kept free of duplicates by Contains checks so that its Count can be compared
    /// with localBooks.Count.
    /// </summary>
    List<OneBook> selectBooks = new List<OneBook>();
    void OnEnable()
    {
        // Builds the items before the label check, so CheckAllSelected sees the new, empty
        // selection and shows the select-all text.
        GenerateBook();

        CheckAllSelected();

    }

    /// <summary>
    /// 生成书籍
    /// </summary>
    void GenerateBook()
    {
   
        //游客模式
        if (MainManager.Instance.myUser.accountType == AccountType.Visitor)
        {
            //生成本地默认书籍
            foreach (BookInfo info in MainManager.Instance.defaultBookListData.bookList)
            {
                if (info != null)
                {
                    //check本地是否已有该书
                    if (MainManager.Instance.CheckLocalHasBook(info.bookId))
                    {
                        print("本地书籍：" + info.bookName);

                        // Each item is set up in the local-selection style (3): taps go to
                        // OnClickOneBook, and the publisher and name texts are hidden so only the
                        // cover shows.
                        GameObject go = Instantiate(oneBookPre, bookMyBookRoot);
                        BookInfo tempInfo = new BookInfo(info);
                        go.GetComponent<OneBook>().myBookInfo = tempInfo;
                        go.GetComponent<OneBook>().SelectEvent = OnClickOneBook;
                        go.GetComponent<OneBook>().bookStyle = 3;
                        go.GetComponent<OneBook>().publisher.gameObject.SetActive(false);
                        go.GetComponent<OneBook>().bookName.gameObject.SetActive(false);
                        localBooks.Add(go.GetComponent<OneBook>());
                    }
                }
            }
            //生成获取图片
            Singleton<BookDataManager>.Instance.SetAsyncImage(localBooks);
        }
        else//存储书籍
        {
            // Signed-in accounts list recentBookList as it is, without the local-file check that
            // visitors get.
            foreach (BookInfo info in MainManager.Instance.recentBookList)
            {
                if (info != null)
                {
                    print("本地书籍：" + info.bookName);

                    GameObject go = Instantiate(oneBookPre, bookMyBookRoot);
                    BookInfo tempInfo = new BookInfo(info);
                    go.GetComponent<OneBook>().myBookInfo = tempInfo;
                    go.GetComponent<OneBook>().SelectEvent = OnClickOneBook;
                    go.GetComponent<OneBook>().bookStyle = 3;
                    go.GetComponent<OneBook>().publisher.gameObject.SetActive(false);
                    go.GetComponent<OneBook>().bookName.gameObject.SetActive(false);
                    localBooks.Add(go.GetComponent<OneBook>());
                }
            }
            // The whole list is handed over once, after all items exist, so the cover images can
            // be requested together.
            Singleton<BookDataManager>.Instance.SetAsyncImage(localBooks);
        }

    }

    /// <summary>
    /// 点击设置为已选中
    /// </summary>
    /// <param name="onebook"></param>
    public void OnClickOneBook(OneBook onebook)
    {
        // Flips the item's flag and its check mark together, so the mark matches isSelected.
        onebook.isSelected = !onebook.isSelected;
        onebook.duihao.SetActive(onebook.isSelected);
        if (onebook.isSelected)
        {
            //添加判断-是否已经存在过
            if (!selectBooks.Contains(onebook))
                selectBooks.Add(onebook);
        }
        else
            selectBooks.Remove(onebook);

        // Refreshes the label after each tap. With 3 items, selecting the third makes both counts
        // 3, and the button switches to its cancel text.
        CheckAllSelected();

    }

    /// <summary>
    /// 全选
    /// </summary>
    public void BtnSelectAll()
    {

        // Every item gets the same new value, the opposite of isAllSelected. With 4 items and 2
        // selected, isAllSelected is false, so all 4 become selected and selectBooks reaches 4;
        // pressing again clears all.
        foreach (var item in localBooks)
        {
            item.isSelected = !isAllSelected;

            item.duihao.SetActive(item.isSelected);
            if (item.isSelected)
            {
                //添加判断-是否已经存在
                if (!selectBooks.Contains(item))
                    selectBooks.Add(item);
            }
            else
            {
                if (selectBooks.Contains(item))
                    selectBooks.Remove(item);
            }
        }

        CheckAllSelected();
    }

    void CheckAllSelected()
    {
        // The Count > 0 test keeps an empty panel, where both counts are 0, from showing the
        // cancel text. Comparing counts works only because selectBooks holds no duplicates and
        // only items from localBooks.
        if (((selectBooks.Count > 0) && (selectBooks.Count == localBooks.Count)))
        {
            isAllSelected = true;
            allSelect.text = "取消全选";
        }
        else
        {
            isAllSelected = false;
            allSelect.text = "全选";
        }
    }

    /// <summary>
    /// 单机模式-删除文件
    /// </summary>
    public void BtnDelete()
    {
        // With nothing selected the button does nothing.
        if (selectBooks.Count > 0)
        {
            // Visitors delete only on the device. Other accounts go through the server and clean
            // up locally only after it reports success.
            if (MainManager.Instance.myUser.accountType == AccountType.Visitor)
            {
                for (int i = 0; i < selectBooks.Count; i++)
                {
                    //删除文件
                    string bookid = selectBooks[i].myBookInfo.bookId;
                    // A book's three files are named by its bookId under persistentDataPath. Each
                    // one is deleted only if it exists, so a missing file is skipped.
                    if (File.Exists(Application.persistentDataPath + "/" + bookid + ".u3d"))
                    {
                        File.Delete(Application.persistentDataPath + "/" + bookid + ".u3d");
                    }
                    if (File.Exists(Application.persistentDataPath + "/" + bookid + ".dat"))
                    {
                        File.Delete(Application.persistentDataPath + "/" + bookid + ".dat");
                    }
                    if (File.Exists(Application.persistentDataPath + "/" + bookid + ".xml"))
                    {
                        File.Delete(Application.persistentDataPath + "/" + bookid + ".xml");
                    }
                    //删除bookJson
                    for (int j = MainManager.Instance.myBookListData.bookList.Count - 1; j >= 0; j--)
                    {
                        print(MainManager.Instance.myBookListData.bookList.Count);

                        // The loop runs backwards so that removing an entry doesn't shift the
                        // entries not yet visited.
                        if (MainManager.Instance.myBookListData.bookList[j].bookId == selectBooks[i].myBookInfo.bookId)
                        {
                            MainManager.Instance.myBookListData.bookList.Remove(MainManager.Instance.myBookListData.bookList[j]);
                        }
                    }
                    // The item leaves localBooks here, but selectBooks is cleared only after the
                    // loop because index i still walks it. Destroy takes effect at the end of the
                    // frame.
                    localBooks.Remove(selectBooks[i]);
                    //删除按钮
                    Destroy(selectBooks[i].gameObject);

                    //本地书籍删除后
                    //上传后台统计书籍删除统计代码
                    Singleton<DataStatisticsManager>.Instance.UploadbookUse(bookid, "3");
                }

                //保存json
                Singleton<BookDataManager>.Instance.SaveLocalJson();
                UnitySingleton<UIManager>.Instance.myTipsPnael.ShowTip("本地书籍删除成功");
                //更新界面
                UnitySingleton<UIManager>.Instance.myBookMainUIState.ReloadAllBook();
                //判断是否可更新
                UnitySingleton<UIManager>.Instance.myBookMainUIState.BookDownloadIcon(true);

                // Cleared after saving and refreshing; CheckAllSelected then resets isAllSelected
                // and the label for the items that remain.
                selectBooks.Clear();

                //check全选按钮状态
                CheckAllSelected();
            }
            else
            {
                //账户模式-删除远端书籍，并且删除本地文件
                StartCoroutine(NetDeleteBook());

            }

        }
    }

    /// <summary>
    /// Asks the server to delete all selected books in one request. On success it does the same
    /// local cleanup as the visitor branch of BtnDelete.
    /// </summary>
    IEnumerator NetDeleteBook()
    {
        // Starts as null, and concatenating onto null acts like an empty string, so ids a, b and c
        // give "a,b,c" with no trailing comma.
        string bookIds = null;
        //整合多个bookId
        for (int i = 0; i < selectBooks.Count; i++)
        {
            bookIds += selectBooks[i].myBookInfo.bookId;
            if (i != selectBooks.Count - 1)
                bookIds += ",";
        }

        WWWForm form = new WWWForm();

        form.AddField("userId", MainManager.Instance.myUser.userId);
        form.AddField("bookIds", bookIds);

        // Posts to MainManager.deleteBooks; the reply is decoded as BookListData only to read
        // bizSucc and errMsg.
        WWW www = new WWW(MainManager.deleteBooks, form);

        yield return www;

        // On a request error or a failed reply only a message is printed; files, lists and the
        // selection stay as they were.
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
                //删除本地文件
                for (int i = 0; i < selectBooks.Count; i++)
                {
                    //删除文件
                    string bookid = selectBooks[i].myBookInfo.bookId;
                    if (File.Exists(Application.persistentDataPath + "/" + bookid + ".u3d"))
                    {
                        File.Delete(Application.persistentDataPath + "/" + bookid + ".u3d");
                    }
                    if (File.Exists(Application.persistentDataPath + "/" + bookid + ".dat"))
                    {
                        File.Delete(Application.persistentDataPath + "/" + bookid + ".dat");
                    }
                    if (File.Exists(Application.persistentDataPath + "/" + bookid + ".xml"))
                    {
                        File.Delete(Application.persistentDataPath + "/" + bookid + ".xml");
                    }
                    //删除bookJson
                    for (int j = MainManager.Instance.myBookListData.bookList.Count - 1; j >= 0; j--)
                    {
                        print(MainManager.Instance.myBookListData.bookList.Count);

                        if (MainManager.Instance.myBookListData.bookList[j].bookId == selectBooks[i].myBookInfo.bookId)
                        {
                            MainManager.Instance.myBookListData.bookList.Remove(MainManager.Instance.myBookListData.bookList[j]);
                        }
                    }
                    localBooks.Remove(selectBooks[i]);
                    //删除按钮
                    Destroy(selectBooks[i].gameObject);

                    //本地书籍删除后
                    //上传后台统计书籍删除统计代码
                    Singleton<DataStatisticsManager>.Instance.UploadbookUse(bookid, "3");
                }

                //保存json
                Singleton<BookDataManager>.Instance.SaveLocalJson();
                UnitySingleton<UIManager>.Instance.myTipsPnael.ShowTip("本地书籍删除成功");
                //更新界面
                UnitySingleton<UIManager>.Instance.myBookMainUIState.ReloadAllBook();
                //判断是否可更新
                UnitySingleton<UIManager>.Instance.myBookMainUIState.BookDownloadIcon(true);

                selectBooks.Clear();

                //check全选按钮状态
                CheckAllSelected();
            }

        }
    }

    /// <summary>
    /// Hiding the panel runs OnDisable, which destroys the items.
    /// </summary>
    public void BtnCancel()
    {
        gameObject.SetActive(false);
    }
    private void OnDisable()
    {
        // Destroying the items and clearing both lists lets the next OnEnable build a fresh set
        // without duplicates.
        foreach (OneBook item in localBooks)
        {
            Destroy(item.gameObject);
        }
        localBooks.Clear();
        selectBooks.Clear();
    }

}
