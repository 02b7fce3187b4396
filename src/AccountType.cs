/// <summary>
/// 账号类型，与 ObbetiaUser.accountType 比较
/// </summary>
public static class AccountType
{
    public const int Visitor = 0;
    public const int Normal = 1;
    public const int WeChat = 2;
}
