using UnityEngine;
using System.Text.RegularExpressions;
using cn.SMSSDK.Unity;


/// <summary>
/// 验证码管理类
/// </summary>
public class SMSManager : Singleton<SMSManager>, SMSSDKHandler
{

    public delegate void SMSResultDelegate(string result, bool isFin);
    public SMSResultDelegate SMScallback;

    private SMSSDK smssdk;
    public UserInfo userinfo;//获取当前用户信息，目前是调起的设备上的通讯录的信息（可以获取用户的通讯录名字）


    private void Start()
    {
        smssdk = gameObject.GetComponent<SMSSDK>();
        // Handler must be set before any request, or results have no receiver; init runs in Start,
        // so calls made earlier will fail.
        smssdk.init(smssdk.appKey, smssdk.appSerect, false);
        userinfo = new UserInfo();
        smssdk.setHandler(this);
    }

    /// <summary>
    /// 发送验证码
    /// </summary>
    /// <param name="phoneNum"></param>
    /// <returns>验证码是否已发送</returns>
    public bool SendingSMS(string phoneNum)
    {
        if (CheckPhoneNumType(phoneNum))
            smssdk.getCode(CodeType.Register_Verification_CodeType, phoneNum, "86", null);
        else
        {
            Debug.Log("请输入正确格式的手机号码");
            UnitySingleton<UIManager>.Instance.myTipsPnael.ShowTip("请输入正确格式的手机号码");
        }
        return CheckPhoneNumType(phoneNum);
    }
    /// <summary>
    /// 检测手机格式是否正确
    /// </summary>
    static bool CheckPhoneNumType(string phoneNum)
    {
        // The comma inside the class is matched as a literal character. Example: "13912345678"
        // passes, "12912345678" and "139123456789" fail.
        return Regex.IsMatch(phoneNum, @"^[1]+[3,4,5,6,7,8,9]+\d{9}$");
    }
    /// <summary>
    /// 验证验证码输入是否正确
    /// </summary>
    /// <param name="code"></param>
    public void CheckSMS(string phoneNum, string code)
    {
        if (CheckPhoneNumType(phoneNum))
            smssdk.commitCode(phoneNum, "86", code);
        else
        {
            Debug.Log("请输入正确格式的手机号码");
            UnitySingleton<UIManager>.Instance.myTipsPnael.ShowTip("请输入正确格式的手机号码");
        }
    }

    #region 测试运行成功需要敲击闲时按钮的操作
    /// <summary>
    /// 请求成功时
    /// </summary>
    /// <param name="action"></param>
    /// <param name="resp"></param>
    void SMSSDKHandler.onComplete(int action, object resp)
    {
        string textString = resp.ToString();
        // Only a commitCode answer is a verification result; a getCode answer only says the code
        // was sent. The flag tells the listener success (true) or failure (false).
        if (SMScallback != null && (ActionType)action == ActionType.CommitCode)
            SMScallback(textString, true);
    }
    /// <summary>
    /// 请求失败时
    /// </summary>
    /// <param name="action"></param>
    /// <param name="resp"></param>
    void SMSSDKHandler.onError(int action, object resp)
    {
        string textString = resp.ToString();
        if (SMScallback != null)
            SMScallback(textString, false);
    }
    #endregion
}
