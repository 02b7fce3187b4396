/*
 * Runs the detail page for the book held in MainManager.curBookInfo and drives buying,
 * downloading, entering and favouriting that book. Awake wires the page into the shared UI state
 * machine and hides it, and OnEnter and OnExit show and hide it together with the web view that
 * renders the tabbed intro text. SetBookInfo is the single place that fills the labels and picks
 * the one visible action button, and it runs again after a download or purchase finishes. Server
 * calls are WWW requests awaited in coroutines, and their failures are only logged unless a branch
 * below says otherwise.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BookDetailUIState : UGUIStateBehavier
{
	public Image bookCover;
	public Text bookTitle;
	public Text bookAuthor;
	public Text bookPublisher;
	public Text heatText;
	public Text pricePoint;
	public Image recommendationDegreeStar;
	public Button leftBtn;
	public Button rightBtn;
	public GameObject leftPanel;
	public GameObject rightPanel;
	public Text bookInfo;
	public Button downBook;
	public Button updateBook;
	public Button enterBook;
	public Button buyBook;
	/// <summary>
	/// Picks which other screens Onclick_EnterBtn exits (2, 3, 4) and which screen DownLoadOver
	/// refreshes (0 through 3); any other value skips those steps.
	/// </summary>
	public int lastUI;
	public Toggle[] toggles;
	public GameObject buyPanel;
	public Toggle collectToggle;
	public Text buyBookText;
	public Text totalPointText;
	public Text needPointText;
	public Image bookImage;
	public GameObject myCollect;

	/// <summary>
	/// Replaced by each successful points response in UpdatePoint.
	/// </summary>
	private ReturnData userData = new ReturnData();

	void Awake()
	{
		Init(Singleton<StateMachineManager>.Instance.UIFSM);
		// Cancel pops back to the previous state, Confirm switches to BookMainUIState and
		// buyCharge pushes RechargepageState on top of this page.
		UIFSM.State("BookDetailUIState").On("Cancel").Pop().On("Confirm").Enter("BookMainUIState").On("buyCharge").Push("RechargepageState");
		foreach (Toggle toggle in toggles)
		{
			// Each listener captures its own toggle, so the handler knows which tab was chosen.
			Toggle item = toggle;
			item.onValueChanged.AddListener((bool ifselect) =>
			{
				// Only a toggle turning on reloads text; a toggle turning off does nothing.
				if (ifselect)
				{
					OnToggleValueChanged(item);
				}
			});
		}
		// The page stays hidden until the state machine calls OnEnter.
		gameObject.SetActive(false);
	}

	public override void OnEnter(string prevState)
	{
		gameObject.SetActive(true);
		SetBookInfo();
		// Resets the tab selection, and the next lines load contentIntro explicitly after the web
		// view is created.
		toggles[0].isOn = true;
		buyPanel.SetActive(false);
		Singleton<LoadHtmlManager>.Instance.CreateWebView();
		Singleton<LoadHtmlManager>.Instance.LoadFromText(UnitySingleton<MainManager>.Instance.curBookInfo.contentIntro);
	}

	public override void OnExit(string nextState)
	{
		Singleton<LoadHtmlManager>.Instance.HideHtml();
		gameObject.SetActive(false);
	}

	void Update()
	{

	}

	private void SetBookInfo()
	{
		var book = UnitySingleton<MainManager>.Instance.curBookInfo;

		// All four action buttons are hidden first so that exactly one is shown below.
		downBook.gameObject.SetActive(false);
		updateBook.gameObject.SetActive(false);
		enterBook.gameObject.SetActive(false);
		buyBook.gameObject.SetActive(false);

		bookTitle.text = book.bookName;
		bookAuthor.text = "作者：" + book.author;
		bookPublisher.text = "出版社：" + book.bookPublish;
		pricePoint.text = "价格：" + book.pricePoint + "积分";
		heatText.text = "人气：" + book.heatCount;
		collectToggle.isOn = book.collect;
		Singleton<BookDataManager>.Instance.SetAsyncImage(book.bookImg, bookCover);

		// Purchase is checked before download state. An unbought book shows Buy whatever its
		// state; a bought one shows Download for NotDownload, Enter for Localized, and Update for
		// any other state.
		if (!book.alreadyBuy)
		{
			buyBook.gameObject.SetActive(true);
		}
		else if (book.bookState == BookState.NotDownload)
		{
			downBook.gameObject.SetActive(true);
		}
		else if (book.bookState == BookState.Localized)
		{
			enterBook.gameObject.SetActive(true);
		}
		else
		{
			updateBook.gameObject.SetActive(true);
		}

		// A full-width space indents the first line of the description.
		bookInfo.text = "\u3000" + book.bookDes;
	}

	public void Onclick_ConfirmBtn()
	{
		Debug.Log("新书开始下载");
		Singleton<LoadHtmlManager>.Instance.HideHtml();
		CheckNetworkAndDownload();
	}

	private void CheckNetworkAndDownload()
	{
		// On Wi-Fi the download starts at once. On cellular it starts only if the "mobileNet"
		// preference is "true", otherwise it asks first. With no network it shows a tip and starts
		// nothing. The stored preference must parse as a bool.
		switch (Application.internetReachability)
		{
			case NetworkReachability.NotReachable:
				UnitySingleton<UIManager>.Instance.myTipsPnael.ShowTip("无网络连接");
				break;
			case NetworkReachability.ReachableViaLocalAreaNetwork:
				StartDownLoad();
				break;
			case NetworkReachability.ReachableViaCarrierDataNetwork:
				if (bool.Parse(PlayerPrefs.GetString("mobileNet", "false")))
				{
					StartDownLoad();
				}
				else
				{
					UnitySingleton<UIManager>.Instance.myTipsPnael.ShowConfirmPanel("当前网络为移动网络，是否继续下载？", new UnityAction(StartDownLoad), null);
				}
				break;
		}
	}

	private void StartDownLoad()
	{
		StartCoroutine(AddBook());
		// This waiting text is hidden at the end of AddBook on both the error and the success
		// paths.
		UnitySingleton<UIManager>.Instance.myTipsPnael.ShowWaitNatText("正在请求下载");
		Singleton<DataStatisticsManager>.Instance.UploadbookDownInterface(UnitySingleton<MainManager>.Instance.curBookInfo.bookId, "1");
	}

	private WWW CreateAddBookRequest()
	{
		MainManager manager = UnitySingleton<MainManager>.Instance;
		WWWForm form = new WWWForm();
		// A userId is sent only when accountType is above 0; other accounts send an empty string.
		form.AddField("userId", manager.myUser.accountType > 0 ? manager.myUser.userId : string.Empty);
		form.AddField("bookId", manager.curBookId);
		form.AddField("type", 0);
		return new WWW(MainManager.addMyBooks, form);
	}

	IEnumerator AddBook()
	{
		WWW www = CreateAddBookRequest();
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
				Debug.Log("服务器请求报错：" + result.errMsg);
				// For accountType 0 the download still starts even though the server reported a
				// business failure.
				if (UnitySingleton<MainManager>.Instance.myUser.accountType == 0)
				{
					StartDownloadBook();
					Debug.Log("ffff");
				}
			}
			else
			{
				StartDownloadBook();
			}
		}

		www.Dispose();
		UnitySingleton<UIManager>.Instance.myTipsPnael.HideWaitNatText();
	}

	/// <summary>
	/// Registers a just-bought book with the same request as AddBook, but starts no download and
	/// does not touch the waiting text.
	/// </summary>
	IEnumerator OnBuyOverAddBook()
	{
		WWW www = CreateAddBookRequest();
		yield return www;

		if (www.error != null)
		{
			Debug.Log("failed to requet" + www.error);
		}
	}

	public void StartDownloadBook()
	{
		UnitySingleton<AssetBundleManager>.Instance.StartNatDownloadBookAssetBundle(UnitySingleton<MainManager>.Instance.curBookInfo);
	}

	public void Onclick_UpdateBtn()
	{
		Debug.Log("新书开始更新");
		CheckNetworkAndDownload();
	}

	public void Onclick_EnterBtn()
	{
		Debug.Log("进入书籍");
		Singleton<LoadHtmlManager>.Instance.HideHtml();
		UIManager ui = UnitySingleton<UIManager>.Instance;

		// Before the Confirm transition, lastUI 2, 3 and 4 exit their own sets of screens
		// directly; 3 also exits the search screen.
		if (lastUI == 2)
		{
			ui.myStoreUIState.OnExit(string.Empty);
			ui.myPersonalCenterState.OnExit(string.Empty);
			ui.myViewState.OnExit(string.Empty);
			ui.myHomePageState.OnExit(string.Empty);
			ui.myBookMainUIState.OnExit(string.Empty);
		}
		if (lastUI == 3)
		{
			ui.mySearchUIState.OnExit(string.Empty);
			ui.myStoreUIState.OnExit(string.Empty);
			ui.myPersonalCenterState.OnExit(string.Empty);
			ui.myViewState.OnExit(string.Empty);
			ui.myHomePageState.OnExit(string.Empty);
			ui.myBookMainUIState.OnExit(string.Empty);
		}
		if (lastUI == 4)
		{
			ui.myPersonalCenterState.OnExit(string.Empty);
			ui.myViewState.OnExit(string.Empty);
			ui.myStoreUIState.OnExit(string.Empty);
			ui.myHomePageState.OnExit(string.Empty);
			ui.myBookMainUIState.OnExit(string.Empty);
		}

		// Confirm leads to BookMainUIState, and then the book's bundle is requested while a blank
		// waiting text is shown.
		UIFSM.Trigger("Confirm");
		ui.myTipsPnael.ShowWaitNatText(string.Empty);
		UnitySingleton<AssetBundleManager>.Instance.TryGetBundle(UnitySingleton<MainManager>.Instance.curBookInfo);
	}

	public void DownLoadOver()
	{
		// Refreshes the screen this page was opened from, then redraws this page so the button
		// matches the new book state. lastUI 4 refreshes only this page.
		if (lastUI == 0 || lastUI == 1)
		{
			UnitySingleton<UIManager>.Instance.myBookMainUIState.ReloadAllBook();
		}
		else if (lastUI == 2)
		{
			UnitySingleton<UIManager>.Instance.myStoreUIState.ReCheckSetBook();
		}
		else if (lastUI == 3)
		{
			UnitySingleton<UIManager>.Instance.mySearchUIState.UpdateAllBookState();
		}
		SetBookInfo();
	}

	public void Onclick_CancelBtn()
	{
		if (myCollect.activeSelf)
		{
			// While myCollect is showing, the view state's collect handler runs before the page
			// pops.
			UnitySingleton<UIManager>.Instance.myViewState.CollectButtonClick();
		}
		UIFSM.Trigger("Cancel");
	}

	public void Onclick_BookBuyBtn()
	{
		// The confirmation panel closes before the request is sent, and WaitBuyBookInfo handles
		// the result.
		buyPanel.SetActive(false);
		WWWForm form = new WWWForm();
		form.AddField("bookId", UnitySingleton<MainManager>.Instance.curBookId);
		form.AddField("userId", UnitySingleton<MainManager>.Instance.myUser.userId);
		WWW www = new WWW(MainManager.buyBook, form);
		StartCoroutine(WaitBuyBookInfo(www));
	}

	IEnumerator WaitBuyBookInfo(WWW www)
	{
		yield return www;

		if (www.error != null)
		{
			Debug.Log("failed to requet" + www.error);
		}
		else if (www.isDone)
		{
			Debug.Log("www.text：" + www.text);
			SuccessData result = UnitySingleton<MainManager>.Instance.myDecoder.SuccessDecoder(www.text);
			if (!result.bizSucc)
			{
				Debug.Log("服务器请求报错：" + result.errMsg);
				// Error code "201" hides the web view, opens the recharge state and shows the
				// server message. Other errors are only logged.
				if (result.errCode == "201")
				{
					Singleton<LoadHtmlManager>.Instance.HideHtml();
					UIFSM.Trigger("buyCharge");
					UnitySingleton<UIManager>.Instance.myTipsPnael.ShowTip(result.errMsg);
				}
			}
			else
			{
				// The book is marked bought locally, registered with the server in the background,
				// and redrawn so the button for its download state replaces Buy.
				UnitySingleton<MainManager>.Instance.curBookInfo.alreadyBuy = true;
				StartCoroutine(OnBuyOverAddBook());
				SetBookInfo();
			}
		}
	}

	private void OnToggleValueChanged(Toggle item)
	{
		var book = UnitySingleton<MainManager>.Instance.curBookInfo;
		// Tabs are matched by GameObject name; any other name loads nothing.
		switch (item.name)
		{
			case "Content":
				Singleton<LoadHtmlManager>.Instance.LoadFromText(book.contentIntro);
				break;
			case "Course":
				Singleton<LoadHtmlManager>.Instance.LoadFromText(book.courseOutline);
				break;
			case "Author":
				Singleton<LoadHtmlManager>.Instance.LoadFromText(book.authorIntro);
				break;
		}
	}

	public void CancelBuy()
	{
		buyPanel.SetActive(false);
	}

	public void OnBuyButtonClick()
	{
		Singleton<LoadHtmlManager>.Instance.HideHtml();
		buyPanel.SetActive(true);
		// The dialog copies the values already shown on the page, so needPointText gets the full
		// "价格：…积分" label rather than a bare number.
		buyBookText.text = "您确定要购买《" + bookTitle.text + "》吗？";
		needPointText.text = pricePoint.text;
		bookImage.sprite = bookCover.sprite;
		OnUpdateTotalPoint();
	}

	public void OnUpdateTotalPoint()
	{
		// Fetches the user's record with a GET to userInfo + "/" + userId.
		WWW www = new WWW(MainManager.userInfo + "/" + UnitySingleton<MainManager>.Instance.myUser.userId);
		StartCoroutine(UpdatePoint(www));
	}

	IEnumerator UpdatePoint(WWW www)
	{
		yield return www;

		if (www.error != null)
		{
			Debug.Log("failed to requet" + www.error);
		}
		else if (www.isDone)
		{
			userData = UnitySingleton<MainManager>.Instance.myDecoder.JsonSimpleDecoder(www.text);
			if (!userData.bizSucc)
			{
				Debug.Log("服务器请求报错：" + userData.errMsg);
			}
			else
			{
				Debug.Log(www.text);
				// The balance label changes only on success and otherwise keeps its previous text.
				totalPointText.text = userData.obj["sumPoint"].ToString() + "积分";
			}
		}
	}

	/// <summary>
	/// Unity calls this when the app pauses, and the web view is hidden so it does not stay over
	/// other content.
	/// </summary>
	private void OnApplicationPause()
	{
		Singleton<LoadHtmlManager>.Instance.HideHtml();
	}

	public void OnCollectToggleClick()
	{
		WWWForm form = new WWWForm();
		form.AddField("userId", UnitySingleton<MainManager>.Instance.myUser.userId);
		form.AddField("bookId", UnitySingleton<MainManager>.Instance.curBookId);
		// Status "1" favourites the book and "0" removes it. The local flag changes before the
		// server replies, and BookCollect only logs failures without restoring it.
		form.AddField("status", collectToggle.isOn ? "1" : "0");
		UnitySingleton<MainManager>.Instance.curBookInfo.collect = collectToggle.isOn;
		Debug.Log(UnitySingleton<MainManager>.Instance.myUser.userId);
		Debug.Log(UnitySingleton<MainManager>.Instance.curBookId);
		WWW www = new WWW(MainManager.myBookCollecctUrl, form);
		StartCoroutine(BookCollect(www));
	}

	IEnumerator BookCollect(WWW www)
	{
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
				Debug.Log("服务器请求报错：" + result.errMsg);
			}
		}
	}
}
