/// <summary>
/// 书架轮播中的一本书
/// </summary>
public class MyUGUIEnhanceItem : EnhanceItem
{
    public bool localHas;
    public BookInfo myBookInfo;
}
