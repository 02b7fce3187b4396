/*
 * Plain data holders for result messages. Each carries an error code, an error message and a
 * success flag, plus a Hashtable for a single object, an ArrayList for a list, or both in
 * PulisherData.
 */
using System;
using System.Collections;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// 返回的数据结构
/// </summary>
[Serializable]
public class ReturnData
{
    public Hashtable obj;
    public string errCode;
    public string errMsg;
    public bool bizSucc;
}

[Serializable]
public class PulisherData
{
    public Hashtable obj;
    public ArrayList listObject;
    public string errCode;
    public string errMsg;
    public bool bizSucc;
}

/// <summary>
/// Unlike the other holders, it carries no Serializable attribute.
/// </summary>
public class ChapterData
{
    public ArrayList listObject;
    public string errCode;
    public string errMsg;
    public bool bizSucc;
}
/// <summary>
/// 图书列表的结构
/// </summary>
[Serializable]
public class BookListData
{
    public ArrayList listObject;
    public string errCode;
    public string errMsg;
    public bool bizSucc;
}

/// <summary>
/// 发送成功与否的信息结构
/// </summary>
[Serializable]
public class SuccessData
{
    public string errCode;
    public string errMsg;
    public bool bizSucc;
}

[Serializable]
public class LocalData
{

}
