/*
 * Builds the buttons of an EnhanceScrollTool carousel on this object: first an add button showing
 * the addImage sprite, then one button per book whose cover is loaded asynchronously. Each button
 * gets a MyUGUIEnhanceItem, which is appended to the tool's listEnhanceItems. ToolInitial is
 * called only after all items are added. The start center index comes from the book count, so the
 * carousel opens on the middle book.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(EnhanceScrollTool))]
public class AutoScrollButton : MonoBehaviour
{


    /// <summary>
    /// Inspector-serializable book record with a display name, two path strings and a size.
    /// </summary>
    [System.Serializable]
    public class ObbetiaBook
    {
        public string name;
        public string coverPath;
        public string abPath;
        public float size;
    }
    [Tooltip("需要生成的原始按钮")]
    public GameObject bttonPrefab;
    [Tooltip("添加书籍的图标")]
    public Sprite addImage;
    EnhanceScrollTool myScrollTool;

    [Tooltip("生成按钮宽度")]
    public float BtnWidth = 255;
    [Tooltip("生成按钮高度")]
    public float BtnHeight = 441;
    /// <summary>
    /// With data, it hands myData.bookList to the list overload and returns. With null, it builds
    /// only the add button, and because tempNum stays 0 the center index is 0.
    /// </summary>
    public void SpawnItems(LocalBookListData myData)
    {
        int tempNum = 0;
        myScrollTool = GetComponent<EnhanceScrollTool>();

        if (myData != null)
        {
            // The books' buttons are made by the list overload, after the add button.
            SpawnItems(myData.bookList);
            return;
        }

        //修改中心页码
        myScrollTool.startCenterIndex = Mathf.CeilToInt(tempNum / 2f);

        GameObject tempObj = Instantiate(bttonPrefab, gameObject.transform);
        tempObj.name = "AddBtn";
        RectTransform trans = tempObj.GetComponent<RectTransform>();
        trans.sizeDelta = new Vector2(BtnWidth, BtnHeight);
        tempObj.GetComponent<Image>().sprite = addImage;
        myScrollTool.listEnhanceItems.Add(tempObj.AddComponent<MyUGUIEnhanceItem>());

        myScrollTool.ToolInitial();
    }


    public void SpawnItems(List<BookInfo> myData)
    {
        int tempNum = 0;
        myScrollTool = GetComponent<EnhanceScrollTool>();
        if (myData != null)
        {
            tempNum = myData.Count;
        }

        //修改中心页码
        myScrollTool.startCenterIndex = Mathf.CeilToInt(tempNum / 2f);

        GameObject tempObj = Instantiate(bttonPrefab, gameObject.transform);
        tempObj.name = "AddBtn";
        RectTransform trans = tempObj.GetComponent<RectTransform>();
        trans.sizeDelta = new Vector2(BtnWidth, BtnHeight);
        tempObj.GetComponent<Image>().sprite = addImage;
        MyUGUIEnhanceItem myCom = tempObj.AddComponent<MyUGUIEnhanceItem>();
        myCom.RealIndex = 0;
        myScrollTool.listEnhanceItems.Add(myCom);

        //创建功能
        for (int i = 0; i < tempNum; i++)
        {
            GameObject temp = Instantiate(bttonPrefab, gameObject.transform);
            temp.name = myData[i].bookName;
            RectTransform rectT = temp.GetComponent<RectTransform>();
            rectT.sizeDelta = new Vector2(BtnWidth, BtnHeight);
            // A book with a null or empty cover is still instantiated, but it logs an error and
            // gets no MyUGUIEnhanceItem, so it stays out of listEnhanceItems. Later books keep
            // RealIndex i + 1.
            if (myData[i].bookImg != string.Empty && myData[i].bookImg != null)
            {
                Singleton<BookDataManager>.Instance.SetAsyncImage(
                    myData[i].bookImg, temp.GetComponent<Image>());
                MyUGUIEnhanceItem myItem = temp.AddComponent<MyUGUIEnhanceItem>();
                myScrollTool.listEnhanceItems.Add(myItem);
                myItem.RealIndex = i + 1;
                // Needs MainManager.myBookListData to be set, because CheckLocalHasBook scans its
                // bookList.
                myItem.localHas = MainManager.Instance.CheckLocalHasBook(myData[i].bookId);
                myItem.myBookInfo = new BookInfo(myData[i]);
            }
            else
            {
                Debug.LogError("CoverPath of ObbetiaBook:" + i + " is Null");
            }
        }
        myScrollTool.ToolInitial();
    }

}
