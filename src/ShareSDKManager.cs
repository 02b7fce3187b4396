/*
 * Starts a WeChat user-info request through the ShareSDK component on the same GameObject and
 * forwards the asynchronous result to the login UI's WeChatCallBack; Start must run first so the
 * result handler is registered.
 */
using System.Collections;
using UnityEngine;
using cn.sharesdk.unity3d;

public class ShareSDKManager : Singleton<ShareSDKManager>
{
    public ShareSDK ssdk;
    void Start()
    {
        ssdk = gameObject.GetComponent<ShareSDK>();
        Debug.Log("ShareSDKManager");
        ssdk.showUserHandler = OnGetUserInfoResultHandler;


    }
    void Update()
    {

    }

    public void WeChatLogin()
    {
        // Does nothing while ssdk is unset, for example when the GameObject has no ShareSDK
        // component.
        if (ssdk)
        {
            ssdk.GetUserInfo(PlatformType.WeChat);
        }
    }
    //授权回调
    void OnGetUserInfoResultHandler(int reqID, ResponseState state, PlatformType type, Hashtable result)
    {
        UnitySingleton<UIManager>.Instance.myLoginUIState.WeChatCallBack(reqID, state, type, result);
    }
}
