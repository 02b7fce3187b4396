/*
 * Shows the current user's recharge history as a state of the shared UI state machine, with the
 * back button popping back. On the first entry it requests the list for the user id. Each entry is
 * turned into a MyRechargeInfo and a OneChargePay row under chargePayPresRoot, which formats it in
 * Start. The rows are kept for later entries.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using Vuforia;

public class MyRechargeUIState : UGUIStateBehavier{
    public GameObject oneChargePre;

    public Transform chargePayPresRoot;

    public Button backButton;

    private List<OneChargePay> myCharge = new List<OneChargePay>();

    void Awake()
	{
		Init (Singleton<StateMachineManager>.Instance.UIFSM);
		UIFSM.State ("MyRechargeUIState")
			.On ("BackToUser").Pop ();
        backButton.onClick.AddListener(OnBackButtonClick);
		gameObject.SetActive (false);
	}

	public override void OnEnter(string prevState)
	{
		gameObject.SetActive (true);

        // An empty list means nothing has been built yet, so a reply with no entries, or one
        // dropped because the panel was deactivated before it arrived, brings a new request on the
        // next entry.
        if (myCharge.Count==0)
        {
            CheckMyRechargePay();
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

    private void CheckMyRechargePay()
    {
        WWW www = new WWW(MainManager.myChargePayUrl + "?userId=" + UnitySingleton<MainManager>.Instance.myUser.userId);
        Debug.Log(MainManager.myChargePayUrl + "?userId=" + UnitySingleton<MainManager>.Instance.myUser.userId);
        StartCoroutine(ShowMyChargePay(www));
    }

    IEnumerator ShowMyChargePay(WWW www)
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
                        GameObject tempGame = Instantiate(oneChargePre, chargePayPresRoot);
                        MyRechargeInfo temInfo = new MyRechargeInfo();
                        // channel, totalFee and point are read with ToString, so numbers are
                        // accepted; gmtPay must be a string and is stored in gtmPay. OneChargePay
                        // later parses totalFee as an integer.
                        temInfo.channel = tem["channel"].ToString();
                        temInfo.gtmPay = (string)tem["gmtPay"];
                        temInfo.totalFee = tem["totalFee"].ToString();
                        temInfo.point = tem["point"].ToString();
                       

                        tempGame.GetComponent<OneChargePay>().chargeInfo = temInfo;

                        myCharge.Add(tempGame.GetComponent<OneChargePay>());

                    }
                }

            }

        }
    }

}
