/// <summary>
/// 短信验证的用途
/// </summary>
public enum SMSTypeState
{
    Register,
    ForgetPass,
    RevisePass
}
