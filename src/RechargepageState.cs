/*
 * Runs the recharge screen. On entry it fetches the price list into the PayInfo components of the
 * toggles and selects the first; every toggle that is turned on stores its price in hundredths and
 * its point id in MainManager. The recharge button asks the server for an order and passes it to
 * the Android activity's LocationPayReq, and the Java side reports back through callback, which
 * shows the outcome and posts it to the server. The data field links these steps, since callback
 * reads the order id that LocalPay decoded into it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Collections;

public class RechargepageState : UGUIStateBehavier {
    public Button backBtn;
    public Button reChargeBtn;
    public Button agreenBtn;
    AndroidJavaObject javaActive;
    AndroidJavaClass javaClass;

    public Toggle[] toggles;
    private ReturnData data = new ReturnData();
    private SuccessData succData = new SuccessData();
    private BookListData payList = new BookListData();
    void Awake() {
        Init(Singleton<StateMachineManager>.Instance.UIFSM);
        UIFSM.State("RechargepageState")
        .On("Backto").Pop()
        .On("Back").Enter("PersonalCenterState")
        .On("Agreen").Push("ChargeAgreementUIState");
        // javaActive stays null on other platforms; LocalPay uses it to start the payment.
        if (Application.platform == RuntimePlatform.Android)
        {
            javaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            javaActive = javaClass.GetStatic<AndroidJavaObject>("currentActivity");
        }
        backBtn.onClick.AddListener(OnBackButtonClick);
        reChargeBtn.onClick.AddListener(OnReChargeButtonClick);
        foreach(Toggle item in toggles)
        {
            item.onValueChanged.AddListener((ifselect) =>
                {
                    // Only a toggle being switched on reports its value; the one switched off is
                    // ignored.
                    if(ifselect)
                    OnToggleValueChanged(item);
                });
        }
        gameObject.SetActive(false);
    }
    public override void OnEnter(string prevState) {
        gameObject.SetActive(true);
        SetPayInfo();
    }
    public override void OnExit(string nextState)
    {
        gameObject.SetActive(false);
    }
    public void OnBackButtonClick() {
        UIFSM.Trigger("Backto");
    }
   
    //进入服务协议界面
    public void OnAgreenButtonClick()
    {
        UIFSM.Trigger("Agreen");
    }
    public void OnReChargeButtonClick()
    {
        WWWForm form = new WWWForm();
        form.AddField("userId",UnitySingleton<MainManager>.Instance.myUser.userId);
        form.AddField("pointId",UnitySingleton<MainManager>.Instance.pointId);
        // The order request sends the user id, the point id chosen through the toggles and channel
        // 22.
        form.AddField("payChannel", 22);

        WWW www = new WWW(MainManager.getOrderId, form);
        StartCoroutine(LocalPay(www));
    }

    IEnumerator LocalPay(WWW www)
    {
        yield return www;
        //返回结果
        if (www.error != null)
        {
            Debug.Log("failed to requet" + www.error);
        }
        else if (www.isDone)
        {

            data = UnitySingleton<MainManager>.Instance.myDecoder.JsonSimpleDecoder(www.text);

            if (!data.bizSucc)
            {
                Debug.Log("服务器请求报错：" + data.errMsg);
            }
            else
            {
                Debug.Log((string)data.obj["orderId"]);
                // Arguments in order: fee value, description text, then the notify URL and order
                // id from the reply, then a GameObject name and a method name; the last one
                // matches callback below.
                object[] infos = {UnitySingleton<MainManager>.Instance.feeValue,"智书积分充值",(string)data.obj["wxNotifyUrl"],(string)data.obj["orderId"],"RechargepagePanel", "callback"};
                javaActive.Call("LocationPayReq",infos);
            }
        }
    }
    public void callback(string s)
    {
        print(s);
        // Status "0" is shown as success and "-2" as cancelled; any other string counts as
        // failure, and in every case the raw status is posted with the order id.
        if (s == "0")
        {
            print("支付成功");
            UnitySingleton<UIManager>.Instance.myTipsPnael.ShowTip("支付成功");

        }
        else if (s == "-2")
        {
            print("支付取消");
            UnitySingleton<UIManager>.Instance.myTipsPnael.ShowTip("支付取消");
        }
        else
        {
            print("支付失败");
            UnitySingleton<UIManager>.Instance.myTipsPnael.ShowTip("支付失败");
        }
        WWWForm form = new WWWForm();
        // Depends on data still holding the reply that LocalPay decoded.
        form.AddField("orderId", (string)data.obj["orderId"]);
        form.AddField("status", s);

        WWW www = new WWW(MainManager.chargeCallBack, form);
        StartCoroutine(RechargeCall(www));

    }
    IEnumerator RechargeCall(WWW www)
    {
        yield return www;
        //返回结果
        if (www.error != null)
        {
            Debug.Log("failed to requet" + www.error);
        }
        else if (www.isDone)
        {

            succData = UnitySingleton<MainManager>.Instance.myDecoder.SuccessDecoder(www.text);

            if (!data.bizSucc)
            {
                Debug.Log("服务器请求报错：" + data.errMsg);
            }
            else
            {
                Debug.Log("数据发送成功！");
            }
        }
    }
    //获取价格
    void SetPayInfo()
    {
        WWW www = new WWW(MainManager.myPayInfoListUrl);
        StartCoroutine(SetPayInfoList(www));
    }
    IEnumerator SetPayInfoList(WWW www)
    {
        yield return www;
        if (www.error != null)
        {
            Debug.Log("failed to requet" + www.error);
        }
        else if (www.isDone)
        {

            payList = UnitySingleton<MainManager>.Instance.myDecoder.BookListDecoder(www.text);
            if (!payList.bizSucc)
            {
                Debug.Log("服务器请求报错：" + payList.errMsg);
            }
            else
            {
                Debug.Log("数据发送成功！");
                int i = 0;
                // Entry i fills toggles[i], so the toggles array needs at least as many entries as
                // the list.
                foreach (Hashtable p in payList.listObject)
                {
                    PayInfo payInfo = toggles[i].GetComponent<PayInfo>();
                    payInfo.pointId = p["pointId"].ToString();
                    payInfo.point = p["point"].ToString();
                    payInfo.price = (double)p["price"];
                    payInfo.SetInfoText();
                    i++;
                }
                // Setting isOn raises the listener only when the value changes, so
                // OnToggleValueChanged is called directly to store the first price even if that
                // toggle was already on.
                toggles[0].isOn = true;
                OnToggleValueChanged(toggles[0]);
            }
        }
    }

    void OnToggleValueChanged(Toggle item)
    {
        // The price is converted to an int of hundredths, so 6.5 becomes 650.
        UnitySingleton<MainManager>.Instance.SetChargeValue((int)(item.GetComponent<PayInfo>().price * 100), item.GetComponent<PayInfo>().pointId);
    }
}
