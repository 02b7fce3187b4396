/// <summary>
/// 书籍本地状态，与 BookInfo.bookState 比较
/// </summary>
public static class BookState
{
    public const int NotDownload = 0;
    public const int Localized = 1;
}

/// <summary>
/// 书籍状态标记
/// </summary>
public enum BookStateTag
{
    _Undownloaded = 0,
    _Downloaded = 1,
    _DownloadedButOld = 2
}

/// <summary>
/// 书籍条目样式，与 OneBook.bookStyle 比较
/// </summary>
public static class BookStyle
{
    public const int SearchStyle = 2;
}
