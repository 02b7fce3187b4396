/*
 * Shows the current user's purchase history as a state of the shared UI state machine, and the
 * back button pops back. The list is fetched on the first entry, with the user id in the query
 * string. Each returned entry becomes a OneChargeBuy row under chargeBuyPresRoot, which formats
 * itself in its Start. Later entries reuse the rows already built.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;


public class MyBuyUIState : UGUIStateBehavier{

    public GameObject oneBuyPre;

    public Transform chargeBuyPresRoot;
    public Button backButton;

    private List<OneChargeBuy> myChargeBuy = new List<OneChargeBuy>();

    void Awake()
	{
		Init (Singleton<StateMachineManager>.Instance.UIFSM);
		UIFSM.State ("MyBuyUIState")
			.On ("BackToUser").Pop ();

        backButton.onClick.AddListener(OnBackButtonClick);
		gameObject.SetActive (false);
	}

	public override void OnEnter(string prevState)
	{
		gameObject.SetActive (true);

        // An empty list means nothing has been built yet, so a reply with no entries, or one lost
        // because the panel was deactivated first, leads to a new request on the next entry.
        if (myChargeBuy.Count==0)
        {
            CheckMyChargeBuy();
        }
        else
        {

        }
	}

	public override void OnExit(string nextState)
	{

		gameObject.SetActive (false);
	}



    private void OnBackButtonClick()
    {
        UIFSM.Trigger("BackToUser");
    }

    private void CheckMyChargeBuy()
    {
        WWW www = new WWW(MainManager.myChargeBuyUrl + "?userId=" + UnitySingleton<MainManager>.Instance.myUser.userId);
        Debug.Log(MainManager.myChargeBuyUrl + "?userId=" + UnitySingleton<MainManager>.Instance.myUser.userId);
        StartCoroutine(ShowMyChargeBuy(www));
    }

    IEnumerator ShowMyChargeBuy(WWW www)
    {
        yield return www;
        Debug.Log(www.text);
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
                        GameObject tempGame = Instantiate(oneBuyPre, chargeBuyPresRoot);
                        MyBuyInfo temInfo = new MyBuyInfo();
                        temInfo.gmtCreate = (string)tem["gmtCreate"];
                        // buyWay and point go through ToString, so numeric JSON values are
                        // accepted; gmtCreate and bookName must be strings for the cast.
                        temInfo.buyWay = tem["buyWay"].ToString();
                        temInfo.point = tem["point"].ToString();
                        temInfo.bookName = (string)tem["bookName"];

                        tempGame.GetComponent<OneChargeBuy>().buyInfo = temInfo;

                        myChargeBuy.Add(tempGame.GetComponent<OneChargeBuy>());

                    }
                }

            }

        }
    }

}
