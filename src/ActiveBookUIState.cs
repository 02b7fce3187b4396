/*
 * Redeems an activation code in two chained requests. ActiveBook posts the user id and the entered
 * code, and WaitActiveBookShool decodes the reply. When that reply carries a bookId,
 * OnBuyOverAddBook posts a second request that adds the book to the user's books with type 0. The
 * code field is cleared, the school screen refreshed through CheckBookSchool and this state popped
 * only after both requests succeed. Any failure ends with a log or a tip and leaves the screen
 * open.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ActiveBookUIState : UGUIStateBehavier {

    public Button backButton;
    public Button activeBookBt;

    public InputField cdkInput;

    void Awake()
    {
        Init(Singleton<StateMachineManager>.Instance.UIFSM);
        UIFSM.State("ActiveBookUIState")
        .On("BackToUser").Pop();
        backButton.onClick.AddListener(OnBackButtonClick);
        activeBookBt.onClick.AddListener(ActiveBook);

        this.gameObject.SetActive(false);
    }
    public override void OnEnter(string prevState)
    {
        this.gameObject.SetActive(true);
    }

    public override void OnExit(string nextState)
    {
        this.gameObject.SetActive(false);
    }


    void OnBackButtonClick()
    {
        UIFSM.Trigger("BackToUser");
    }


    #region 当当当     激活图书校园 
    public void ActiveBook()
    {
        // Only a completely empty field is refused; a code made only of spaces is still sent.
        if (cdkInput.text == string.Empty)
        {
            UnitySingleton<UIManager>.Instance.myTipsPnael.ShowTip("请输入你的兑换码！");
        }
        else
        {
            WWWForm form = new WWWForm();
            form.AddField("userId", UnitySingleton<MainManager>.Instance.myUser.userId);
            form.AddField("cdk", cdkInput.text);
            WWW www = new WWW(MainManager.myActiveBookUrl, form);
            StartCoroutine(WaitActiveBookShool(www));
        }
    }
    IEnumerator WaitActiveBookShool(WWW www)
    {
        // The coroutine resumes only once the request has finished, so error and text are read
        // from a complete response.
        yield return www;
        if (www.error != null)
        {
            Debug.Log("failed to requet" + www.error);
        }
        else if (www.isDone)
        {
            Debug.Log("www.text：" + www.text);
            BookInfo temp = new BookInfo();
            ReturnData myData = UnitySingleton<MainManager>.Instance.myDecoder.JsonSimpleDecoder(www.text);
            // A business failure shows the server's errMsg. A success with a null obj does nothing
            // further: no book is added and no tip appears.
            if (!myData.bizSucc)
            {
                UnitySingleton<UIManager>.Instance.myTipsPnael.ShowTip(myData.errMsg);
            }
            else
            {
                if (myData.obj!=null)
                {
                    // obj["bookId"] is cast to string before the second request starts.
                    StartCoroutine(OnBuyOverAddBook((string)myData.obj["bookId"]));
                }
            }
        }
    }


    IEnumerator OnBuyOverAddBook(string bookId)
    {
        WWWForm form = new WWWForm();
        // An accountType of zero or below sends an empty userId, while higher account types send
        // their id; ActiveBook above sends the id without this check.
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
            // A refused add shows the server's message and the screen stays.
            SuccessData result = UnitySingleton<MainManager>.Instance.myDecoder.SuccessDecoder(www.text);
            if (!result.bizSucc)
            {
                UnitySingleton<UIManager>.Instance.myTipsPnael.ShowTip(result.errMsg);
            }
            else
            {
                UnitySingleton<UIManager>.Instance.myTipsPnael.ShowTip("激活成功！");
                cdkInput.text = string.Empty;
                UnitySingleton<UIManager>.Instance.mySchoolUIState.CheckBookSchool();
                // Popping returns to the screen that pushed this one, the same target as the
                // "BackToUser" transition.
                UIFSM.Pop();
            }
        }
    }


    #endregion
}
