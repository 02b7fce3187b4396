/*
 * Shows a confirmation dialog for the book selected in MainManager, with its name, publisher, size
 * and network status, and on confirm asks the server to allow the download. The UI state machine
 * calls OnEnter, which fills the dialog text. The confirm button starts a coroutine that posts to
 * the download endpoint. On success it either leaves the store for BookMainUIState or pops back
 * and tells the main book screen to start. isMainUI chooses between those two outcomes, and
 * netDownload marks a book that is already stored locally as needing an update.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DownloadHintUIState : UGUIStateBehavier {

	public Button confirmBtn;
	public Button cancelBtn;

	public Text downloadTitle;

	public Text downloadInfo;

	public Image bookCover;

	/// <summary>
	/// False sends a successful request through the store path (close the store, enter
	/// BookMainUIState); true pops back and calls into myBookMainUIState.
	/// </summary>
	public bool isMainUI;

	/// <summary>
	/// When set and the book is already local, the dialog offers an update and success calls
	/// ConfirmNetDownload instead of ConfirmDownload; it is cleared on cancel and after that call.
	/// </summary>
	public bool netDownload;

	public Text cancelText;

	public Text confirmText;


	private void Awake()
	{
		// Init registers this component under its class name, which must equal the
		// "DownloadHintUIState" string below for these transitions to apply. Cancel pops back to
		// whatever state opened the dialog.
		Init (Singleton<StateMachineManager>.Instance.UIFSM);
		UIFSM.State ("DownloadHintUIState")
			.On ("Cancel").Pop()
			.On ("Confirm").Enter("BookMainUIState");
		confirmBtn.onClick.AddListener (Onclick_ConfirmBtn);
		cancelBtn.onClick.AddListener (Onclick_CancelBtn);
		gameObject.SetActive (false);
	}

	public override void OnEnter(string prevState)
	{
		gameObject.SetActive (true);

		SetBookInfo ();

	}

	private void SetBookInfo()
	{
        string nettype= String.Empty;
        // Each reachability value maps to its own label, so at most one of these assignments runs.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            nettype = "没有联网";
        }
        if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
        {
            nettype = "使用Wi-Fi";
        }
        if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
        {
            nettype = "移动网络";
        }
            
        downloadInfo.text = "书籍名称：" + UnitySingleton<MainManager>.Instance.curBookInfo.bookName
                 + "\n出版社：" + UnitySingleton<MainManager>.Instance.curBookInfo.bookPublish
                 + "\n大小：" + int.Parse(UnitySingleton<MainManager>.Instance.curBookInfo.bookSize) / 1024 / 1024 + "M"
                 + "\n网络状态：" + nettype;

        Singleton<BookDataManager>.Instance.SetAsyncImage(UnitySingleton<MainManager>.Instance.curBookInfo.bookImg, bookCover);
		// A local copy plus netDownload is shown as an update, and a local copy alone as an
		// existing book. Only a fresh download uploads a download log, and it does so each time
		// the dialog opens.
		if (UnitySingleton<MainManager>.Instance.CheckLocalHasBook (UnitySingleton<MainManager>.Instance.curBookInfo.bookId)) {
            if (netDownload)
            {
                downloadTitle.text = "书籍需要更新";
                cancelText.text = "取消";
                confirmText.text = "更新书籍";
            }
            else
            {
                downloadTitle.text = "本地已有书籍";
                cancelText.text = "取消";
                confirmText.text = "进入书籍";
            }
		}
		else {
            downloadTitle.text = "下载提示";
            cancelText.text="取消下载";
            confirmText.text="确认下载";
            Singleton<DataStatisticsManager>.Instance.UploadbookDownLog(UnitySingleton<MainManager>.Instance.curBookInfo.bookId);
		}
	}

	public override void OnExit(string nextState)
	{
		gameObject.SetActive(false);

	}

	public void Onclick_ConfirmBtn()
	{
        Debug.Log("新书开始下载");
        StartCoroutine(UpDateDownloadBook ());
		// This wait text is hidden by the last step of UpDateDownloadBook.
		UnitySingleton<UIManager>.Instance.myTipsPnael.ShowWaitNatText ("正在请求下载");
        // The "1" is sent with the book id on every confirm click, before the server answers.
        Singleton<DataStatisticsManager>.Instance.UploadbookDownInterface(UnitySingleton<MainManager>.Instance.curBookInfo.bookId, "1");


    }

    /// <summary>
    /// A transport error or a refused reply only logs. In every path that reaches the end, the
    /// request is disposed and the wait text hidden.
    /// </summary>
    IEnumerator UpDateDownloadBook()
    {
        WWWForm form = new WWWForm();
        form.AddField("bookId", UnitySingleton<MainManager>.Instance.curBookId);
        // Accounts with accountType 0 or below send an empty userId.
        form.AddField("userId", UnitySingleton<MainManager>.Instance.myUser.accountType > 0 ? UnitySingleton<MainManager>.Instance.myUser.userId : string.Empty);
        form.AddField("type", 0);

        WWW www = new WWW(MainManager.downloadBooks, form);
        yield return www;
        if (www.error != null)
        {
            Debug.Log("failed to requet" + www.error);
        }
        else if (www.isDone)
        {
            SuccessData mydata = UnitySingleton<MainManager>.Instance.myDecoder.SuccessDecoder(www.text);
            // A refused request starts nothing. From the store, flag the download, close the store
            // and enter BookMainUIState. From the main book screen, pop back and let that screen
            // start the download.
            if (!mydata.bizSucc)
            {
                Debug.Log("服务器请求报错：" + mydata.errMsg);
            }
            else if (!isMainUI)
            {
                UnitySingleton<MainManager>.Instance.needDownload = true;
                UnitySingleton<UIManager>.Instance.myStoreUIState.OnExit(string.Empty);
                UIFSM.Trigger("Confirm");
            }
            else
            {
                UIFSM.Trigger("Cancel");
                if (netDownload)
                {
                    UnitySingleton<UIManager>.Instance.myBookMainUIState.ConfirmNetDownload();
                    // Clearing the flag right after the update call makes the next opening show
                    // the normal titles.
                    netDownload = false;
                }
                else
                {
                    UnitySingleton<UIManager>.Instance.myBookMainUIState.ConfirmDownload();
                }
                
            }

        }
        www.Dispose();
        UnitySingleton<UIManager>.Instance.myTipsPnael.HideWaitNatText();
    }

    /// <summary>
    /// Adds the current book to the user's list through addMyBooks and makes the same download
    /// request only if that first call succeeds. Unlike UpDateDownloadBook, it always sends userId
    /// and ignores netDownload.
    /// </summary>
    IEnumerator UpDateNewBook()
    {

        WWWForm form = new WWWForm();
        form.AddField("userId", UnitySingleton<MainManager>.Instance.myUser.userId);
        form.AddField("bookId", UnitySingleton<MainManager>.Instance.curBookId);
        WWW www = new WWW(MainManager.addMyBooks, form);
        yield return www;
        if (www.error != null)
        {
            Debug.Log("failed to requet" + www.error);
        }
        else if (www.isDone)
        {
            Debug.Log("www.text：" + www.text);
            SuccessData mydata = UnitySingleton<MainManager>.Instance.myDecoder.SuccessDecoder(www.text);

            if (!mydata.bizSucc)
            {
                Debug.Log("服务器请求报错：" + mydata.errMsg);
            }
            else
            {
                WWWForm form2 = new WWWForm();
                form2.AddField("bookId", UnitySingleton<MainManager>.Instance.curBookId);
                form2.AddField("userId", UnitySingleton<MainManager>.Instance.myUser.userId);
                form2.AddField("type", 0);

                WWW www2 = new WWW(MainManager.downloadBooks, form2);
                yield return www2;
                if (www2.error != null)
                {
                    Debug.Log("failed to requet" + www2.error);
                }
                else if (www2.isDone)
                {
                    SuccessData mydata2 = UnitySingleton<MainManager>.Instance.myDecoder.SuccessDecoder(www2.text);
                    if (!mydata2.bizSucc)
                    {
                        Debug.Log("服务器请求报错：" + mydata2.errMsg);
                    }
                    else
                    {
                        if (!isMainUI)
                        {
                            UnitySingleton<MainManager>.Instance.needDownload = true;
                            UnitySingleton<UIManager>.Instance.myStoreUIState.OnExit(string.Empty);
                            UIFSM.Trigger("Confirm");
                        }
                        else
                        {
                            UIFSM.Trigger("Cancel");
                            UnitySingleton<UIManager>.Instance.myBookMainUIState.ConfirmDownload();
                        }
                    }

                }
                www2.Dispose();
                
            }

        }
        www.Dispose();
    }

    private void Onclick_CancelBtn()
    {
        // Clearing netDownload on cancel keeps an update flag from carrying into the next dialog.
        netDownload = false;
        UIFSM.Trigger("Cancel");
    }
   
			
}
