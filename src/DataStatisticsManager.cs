/*
 * Posts usage-tracking events to a statistics server, with one endpoint per kind of event. Each
 * public Upload method only starts a coroutine. That coroutine builds a WWWForm, adds a userId and
 * the fields for its event, and sends the form to the matching static URL. The userId is read from
 * the main manager's current user at call time, and it stays empty unless that user's accountType
 * is above zero. Nothing reads the reply, retries or reports failure, and the calls need no
 * particular order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// 数据统计
/// </summary>
public class DataStatisticsManager : Singleton<DataStatisticsManager>
{
    /// <summary>
    /// The endpoint fields are public static and not readonly, so other code can repoint any
    /// report. A coroutine reads its field only when it creates the request, so a change affects
    /// only requests built afterwards.
    /// </summary>
    public static string searchRecordUrl = "http://203.0.113.10/app/searchRecord.do"; //搜索
    public static string userAppRecordUrl = "http://203.0.113.10/app/userAppRecord.do"; //记录渠道来源
    public static string systemRecordUrl = "http://203.0.113.10/app/systemRecord.do"; //记录手机个人信息
    public static string appUseUrl = "http://203.0.113.10/app/appUse.do"; //记录app使用
    public static string appQuitUrl = "http://203.0.113.10/app/appQuit.do"; //记录app退出
    public static string seeProtocolsUrl = "http://203.0.113.10/app/seeProtocols.do"; //记录查看各种协议
    public static string smsLogUrl = "http://203.0.113.10/app/smsLog.do"; //获取验证码
    public static string bookUseUrl = "http://203.0.113.10/app/bookUse.do"; //图书使用
    public static string userLoginLogUrl = "http://203.0.113.10/app/userLoginLog.do"; //用户登录记录
    public static string functionsUrl = "http://203.0.113.10/app/functions.do"; //App功能使用记录
    public static string bookDownLogUrl = "http://203.0.113.10/app/bookDownLog.do"; //下载数据记录
    public static string bookDownInterfaceUrl = "http://203.0.113.10/app/bookDownInterface.do"; //下载页面来源记录
    public static string bookDownSpeedUrl = "http://203.0.113.10/app/bookDownSpeed.do"; //下载速率
    public static string bookDownFailUrl = "http://203.0.113.10/app/bookDownFail.do"; //下载失败记录
    public static string modelUseUrl = "http://203.0.113.10/app/modelUse.do"; //模型使用
    public static string functionsPointUrl = "http://203.0.113.10/app/functionsPoint.do"; //App功能点使用

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    #region 数据统计
    /// <summary>
    ///     点击搜索 
    /// </summary>
    public void UploadSearchRecord(string _value, string _type)
    {
        // StartCoroutine runs SearchRecord synchronously up to its first yield, so the form,
        // including the userId lookup, is built during this call and only the network wait happens
        // later. Several calls in a row each send their own request.
        StartCoroutine(SearchRecord(_value, _type));
    }

    IEnumerator SearchRecord(string _value, string _type)
    {
        WWWForm form = new WWWForm();
        // With accountType 0, or any value not above zero, the userId field is sent as an empty
        // string; with accountType 1 it sends myUser.userId. Every coroutine below repeats this
        // rule, so a change to it must be made in each one.
        form.AddField("userId", UnitySingleton<MainManager>.Instance.myUser.accountType > 0 ? UnitySingleton<MainManager>.Instance.myUser.userId : string.Empty);
        form.AddField("keyWords", _value);
        form.AddField("type", _type);
        // Passing a WWWForm makes WWW send a POST with the fields form-encoded, and the request
        // starts as soon as the object is created.
        WWW www = new WWW(searchRecordUrl, form);
        yield return www;
    }

    /// <summary>
    ///     记录渠道来源
    /// </summary>
    public void UploaduserAppRecord()
    {
        StartCoroutine(userAppRecord());
    }

    IEnumerator userAppRecord()
    {
        WWWForm form = new WWWForm();
        form.AddField("userId", UnitySingleton<MainManager>.Instance.myUser.accountType > 0 ? UnitySingleton<MainManager>.Instance.myUser.userId : string.Empty);
        // Application.version is the version string from the player settings, so each record
        // carries the build that sent it.
        form.AddField("appVersion", Application.version);
        form.AddField("IMEI", string.Empty);
        WWW www = new WWW(userAppRecordUrl, form);
        yield return www;
    }

    /// <summary>
    ///     记录手机个人信息
    /// </summary>
    public void UploadsystemRecord()
    {
        StartCoroutine(systemRecord());
    }

    IEnumerator systemRecord()
    {
        WWWForm form = new WWWForm();
        form.AddField("userId", UnitySingleton<MainManager>.Instance.myUser.accountType > 0 ? UnitySingleton<MainManager>.Instance.myUser.userId : string.Empty);
        form.AddField("phoneType", string.Empty);
        form.AddField("systemVersion", string.Empty);
        form.AddField("province", string.Empty);
        form.AddField("city", string.Empty);
        form.AddField("area", string.Empty);
        form.AddField("IMEI", string.Empty);
        WWW www = new WWW(systemRecordUrl, form);
        yield return www;
    }

    /// <summary>
    ///     记录app使用
    /// </summary>
    public void UploadappUse()
    {
        StartCoroutine(appUse());
    }

    IEnumerator appUse()
    {
        WWWForm form = new WWWForm();
        form.AddField("userId", UnitySingleton<MainManager>.Instance.myUser.accountType > 0 ? UnitySingleton<MainManager>.Instance.myUser.userId : string.Empty);
        form.AddField("IMEI", string.Empty);
        WWW www = new WWW(appUseUrl, form);
        yield return www;
    }

    /// <summary>
    ///     退出
    /// </summary>
    public void UploadappQuit(string _interfaces)
    {
        StartCoroutine(appQuit(_interfaces));
    }

    IEnumerator appQuit(string _interfaces)
    {
        WWWForm form = new WWWForm();
        form.AddField("userId", UnitySingleton<MainManager>.Instance.myUser.accountType > 0 ? UnitySingleton<MainManager>.Instance.myUser.userId : string.Empty);
        form.AddField("IMEI", string.Empty);
        form.AddField("interfaces", _interfaces);
        WWW www = new WWW(appQuitUrl, form);
        yield return www;
    }

    /// <summary>
    ///     记录查看各种协议
    /// </summary>
    public void UploadseeProtocols(string _type)
    {
        StartCoroutine(seeProtocols(_type));
    }

    IEnumerator seeProtocols(string _type)
    {
        // Each coroutine builds its own new WWWForm, so reports started close together never share
        // or overwrite each other's fields.
        WWWForm form = new WWWForm();
        form.AddField("userId", UnitySingleton<MainManager>.Instance.myUser.accountType > 0 ? UnitySingleton<MainManager>.Instance.myUser.userId : string.Empty);
        form.AddField("type", _type);
        WWW www = new WWW(seeProtocolsUrl, form);
        yield return www;
    }

    /// <summary>
    ///     获取验证码（打点在experience，bindCell，smsCode，wxLogin）：接口来源以及手机号记录
    /// </summary>
    public void UploadsmsLog(string _interfaces, string _cell)
    {
        // _cell is posted unchanged as the cell field, next to the source tag in interfaces.
        StartCoroutine(smsLog(_interfaces, _cell));
    }

    IEnumerator smsLog(string _interfaces, string _cell)
    {
        WWWForm form = new WWWForm();
        form.AddField("userId", UnitySingleton<MainManager>.Instance.myUser.accountType > 0 ? UnitySingleton<MainManager>.Instance.myUser.userId : string.Empty);
        form.AddField("interfaces", _interfaces);
        form.AddField("cell", _cell);
        form.AddField("IMEI", string.Empty);
        WWW www = new WWW(smsLogUrl, form);
        yield return www;
    }

    /// <summary>
    ///     图书体验，图书扫码
    /// </summary>
    public void UploadbookUse(string _bookId, string _type)
    {
        StartCoroutine(bookUse(_bookId, _type));
    }

    IEnumerator bookUse(string _bookId, string _type)
    {
        WWWForm form = new WWWForm();
        form.AddField("userId", UnitySingleton<MainManager>.Instance.myUser.accountType > 0 ? UnitySingleton<MainManager>.Instance.myUser.userId : string.Empty);
        form.AddField("bookId", _bookId);
        form.AddField("type", _type);
        WWW www = new WWW(bookUseUrl, form);
        yield return www;
    }

    /// <summary>
    ///     微信、游客登录（体验:experience；微信快捷登录:wxLogin）
    /// </summary>
    public void UploaduserLoginLog(string _type)
    {
        StartCoroutine(userLoginLog(_type));
    }

    IEnumerator userLoginLog(string _type)
    {
        WWWForm form = new WWWForm();
        // If this runs while myUser still has accountType 0, the login record goes out with an
        // empty userId. Calling it before or after myUser is updated therefore changes what the
        // server receives.
        form.AddField("userId", UnitySingleton<MainManager>.Instance.myUser.accountType > 0 ? UnitySingleton<MainManager>.Instance.myUser.userId : string.Empty);
        form.AddField("type", _type);
        WWW www = new WWW(userLoginLogUrl, form);
        yield return www;
    }

    /// <summary>
    ///     App功能使用记录 功能日志(热门消息:newsMore;热门消息More:newsDetail;广告:banner)
    /// </summary>
    public void Uploadfunctions(string _function)
    {
        StartCoroutine(functions(_function));
    }

    IEnumerator functions(string _function)
    {
        WWWForm form = new WWWForm();
        form.AddField("userId", UnitySingleton<MainManager>.Instance.myUser.accountType > 0 ? UnitySingleton<MainManager>.Instance.myUser.userId : string.Empty);
        form.AddField("function", _function);
        WWW www = new WWW(functionsUrl, form);
        yield return www;
    }

    /// <summary>
    ///     下载数据记录
    /// </summary>
    public void UploadbookDownLog(string _bookId)
    {
        // bookDownLog, bookDownInterface, bookDownSpeed and bookDownFail each post to their own
        // endpoint. One download can therefore produce several separate reports, and each needs
        // its own call.
        StartCoroutine(bookDownLog(_bookId));
    }

    IEnumerator bookDownLog(string _bookId)
    {
        WWWForm form = new WWWForm();
        form.AddField("userId", UnitySingleton<MainManager>.Instance.myUser.accountType > 0 ? UnitySingleton<MainManager>.Instance.myUser.userId : string.Empty);
        form.AddField("bookId", _bookId);
        WWW www = new WWW(bookDownLogUrl, form);
        yield return www;
    }

    /// <summary>
    ///     下载页面来源记录 接口来源(体验:experience;书架:myBook;书架上的出行必备:travelBookList;穿越我家后花园:myhomeBookList;找我家球场:findhomeBookList;足迹:hotspotBookList;书架的地图搜索:mapBookSearch;个性化推荐:likeBookList)
    /// </summary>
    public void UploadbookDownInterface(string _bookId, string _interfaces)
    {
        // The book id and the source tag travel in one request, so the server gets both together.
        StartCoroutine(bookDownInterface(_bookId, _interfaces));
    }

    IEnumerator bookDownInterface(string _bookId, string _interfaces)
    {
        WWWForm form = new WWWForm();
        form.AddField("userId", UnitySingleton<MainManager>.Instance.myUser.accountType > 0 ? UnitySingleton<MainManager>.Instance.myUser.userId : string.Empty);
        form.AddField("bookId", _bookId);
        form.AddField("interfaces", _interfaces);
        WWW www = new WWW(bookDownInterfaceUrl, form);
        yield return www;
    }

    /// <summary>
    ///     下载速率
    /// </summary>
    public void UploadbookDownSpeed(string _bookId, string _speed)
    {
        StartCoroutine(bookDownSpeed(_bookId, _speed));
    }

    IEnumerator bookDownSpeed(string _bookId, string _speed)
    {
        WWWForm form = new WWWForm();
        form.AddField("userId", UnitySingleton<MainManager>.Instance.myUser.accountType > 0 ? UnitySingleton<MainManager>.Instance.myUser.userId : string.Empty);
        form.AddField("bookId", _bookId);
        // Only this report replaces a null value with an empty string, so a null _speed still
        // sends a speed field. The other coroutines pass their arguments to AddField as they are.
        form.AddField("speed", _speed ?? string.Empty);
        WWW www = new WWW(bookDownSpeedUrl, form);
        yield return www;
    }

    /// <summary>
    ///     下载失败记录
    /// </summary>
    public void UploadbookDownFail(string _bookId)
    {
        StartCoroutine(bookDownFail(_bookId));
    }

    IEnumerator bookDownFail(string _bookId)
    {
        WWWForm form = new WWWForm();
        // Only the bookId is sent; the failure reason is not part of this report.
        form.AddField("userId", UnitySingleton<MainManager>.Instance.myUser.accountType > 0 ? UnitySingleton<MainManager>.Instance.myUser.userId : string.Empty);
        form.AddField("bookId", _bookId);
        WWW www = new WWW(bookDownFailUrl, form);
        yield return www;
    }

    /// <summary>
    ///     点击模型，已扫描到图书，浏览：生成模型；揭秘模型，暂切点，远征
    /// </summary>
    public void UploadmodelUse(string _modelId, string _type)
    {
        StartCoroutine(modelUse(_modelId, _type));
    }

    IEnumerator modelUse(string _modelId, string _type)
    {
        WWWForm form = new WWWForm();
        form.AddField("userId", UnitySingleton<MainManager>.Instance.myUser.accountType > 0 ? UnitySingleton<MainManager>.Instance.myUser.userId : string.Empty);
        form.AddField("modelId", _modelId);
        form.AddField("type", _type);
        WWW www = new WWW(modelUseUrl, form);
        yield return www;
    }

    /// <summary>
    ///     App功能点使用 热点日志(进入app:home;点击切图:map;点击切图详情:mapDetail;点击书架:bookShelf;点击联系销售:salesRelevance;点击问题与反馈:problemFeedback;点击新手指引:beginnersGuide;点击充值:rechargePage;点击购买记录:buyRecord;作图签API:winChartApi;购买图书:bookSourceApi)
    /// </summary>
    public void UploadfunctionsPoint(string _modelId, string _interfaces, string _type, string _position)
    {
        // Here four caller values plus the userId go into one request, the most of any report. All
        // four are posted as given, with no null substitution.
        StartCoroutine(functionsPoint(_modelId, _interfaces, _type, _position));
    }

    IEnumerator functionsPoint(string _modelId, string _interfaces, string _type, string _position)
    {
        WWWForm form = new WWWForm();
        form.AddField("userId", UnitySingleton<MainManager>.Instance.myUser.accountType > 0 ? UnitySingleton<MainManager>.Instance.myUser.userId : string.Empty);
        form.AddField("modelId", _modelId);
        form.AddField("interfaces", _interfaces);
        form.AddField("type", _type);
        form.AddField("position", _position);
        WWW www = new WWW(functionsPointUrl, form);
        yield return www;
    }
    #endregion
}
