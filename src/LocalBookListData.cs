/*
 * Serializable data classes for book lists, recharge and purchase records, and book details. Only
 * LocalBookListData has JSON helpers, which round-trip it through JsonUtility. BookInfo adds a
 * field-by-field copy constructor.
 */
using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// 本地保存图书信息类
/// </summary>
[System.Serializable]
public class LocalBookListData  {
	/// <summary>
	/// Initialized so that a new instance serializes its list as an empty array and can be added to
	/// at once.
	/// </summary>
	public List<BookInfo> bookList=new List<BookInfo>();

	/// <summary>
	/// 保存为字符串
	/// </summary>
	public string SaveToString()
	{
		// JsonUtility writes public fields, and the BookInfo entries are included because BookInfo
		// is marked Serializable.
		return JsonUtility.ToJson (this);
	}
	/// <summary>
	/// 封装
	/// </summary>
	public static LocalBookListData CreateFromJSON(string savedData)
	{
		return JsonUtility.FromJson<LocalBookListData> (savedData);
	}
}
[System.Serializable]
public class ServerBookListData 
{
	/// <summary>
	/// Not initialized, so it stays null until it is assigned or filled by deserialization.
	/// </summary>
	public List<ObbetiaBook> bookList;

}

[System.Serializable]
public class ObbetiaBook
{
	public string bookId;
	public bool isFin;
	public string bookName;
	public string pressName;
	public string coverPath;

}

/// <summary>
/// 充值记录
/// </summary>
[System.Serializable]
public class MyRechargeInfo
{
	public string channel;
	public string totalFee;
	public string gtmPay;
	public string point;


}
/// <summary>
/// 购买记录
/// </summary>
[System.Serializable]
public class MyBuyInfo
{
	public string bookName;
	public string gmtCreate;
	public string point;
	public string buyWay;
}
/// <summary>
/// 图书实体
/// </summary>
[System.Serializable]
public class BookInfo
{
	public string bookId;
    public string bookName;
    public string bookPublish;
    public string bookImg;
    public string bookSize;
    public string downloadUrl;
    public int recommendationDegree;
    public string author;
    public int bookState;
    /// <summary>
    /// 图书描述
    /// </summary>
    public string bookDes=string.Empty;
    /// <summary>
    /// 图书MD5
    /// </summary>
    public string bookMd5=string.Empty;
    /// <summary>
    /// 图书是否已购买
    /// </summary>
    public bool alreadyBuy;
    /// <summary>
    /// 图书库热度值
    /// </summary>
    public string heatCount;
    /// <summary>
    /// 图书购买价格
    /// </summary>
    public string pricePoint;
    /// <summary>
    /// 图书简介
    /// </summary>
    public string contentIntro;
    /// <summary>
    /// 作者简介
    /// </summary>
    public string authorIntro;
    /// <summary>
    /// 课程大纲
    /// </summary>
    public string courseOutline;
    /// <summary>
    /// 图书是否被收藏
    /// </summary>
    public bool collect;
    /// <summary>
    /// 图书是否是活动图书
    /// </summary>
    public bool activity;
	
	/// <summary>
	/// Declared explicitly because the copy constructor below removes C#'s implicit parameterless
	/// constructor, which new BookInfo() calls need.
	/// </summary>
	public BookInfo()
	{

	}
    /// <summary>
    /// 构造方法实现克隆
    /// </summary>
    /// <param name="_info"></param>
    public BookInfo(BookInfo _info)
    {
        // Every field is a string, int or bool, so the clone shares nothing mutable with _info. A
        // field added to BookInfo must also be copied here, or the clone keeps its default. A null
        // _info throws NullReferenceException.
        this.bookId = _info.bookId;
        this.bookName = _info.bookName;
        this.bookPublish = _info.bookPublish;
        this.bookImg = _info.bookImg;
        this.bookSize = _info.bookSize;
        this.downloadUrl = _info.downloadUrl;
        this.recommendationDegree = _info.recommendationDegree;
        this.author = _info.author;
        this.bookState = _info.bookState;
        this.bookDes = _info.bookDes;
        this.bookMd5 = _info.bookMd5;
        this.alreadyBuy = _info.alreadyBuy;
        this.heatCount = _info.heatCount;
        this.pricePoint = _info.pricePoint;
        this.contentIntro = _info.contentIntro;
        this.authorIntro = _info.authorIntro;
        this.courseOutline = _info.courseOutline;
        this.collect = _info.collect;
        this.activity = _info.activity;
    }
}
