using UnityEngine;
/// <summary>
/// 本地保存图书信息类
/// </summary>
[System.Serializable]
public class LocalBookStruct  {
	/// <summary>
	/// Both paths are kept as plain strings and are resolved wherever they are used.
	/// </summary>
	public string abPath;
	public string xmlPath;
	/// <summary>
	/// 章节集合
	/// </summary>
	public ChapterInfo[] chapterList;
	/// <summary>
	/// 保存为字符串
	/// </summary>
	public string SaveToString()
	{
		// This is the same JsonUtility rule as above: field names are the saved keys.
		return JsonUtility.ToJson (this);
	}
	/// <summary>
	/// 封装
	/// </summary>
	public static LocalBookStruct CreateFromJSON(string savedData)
	{
		return JsonUtility.FromJson<LocalBookStruct> (savedData);
	}

}


/// <summary>
/// This has the same shape as LocalBookStruct, so the server's fields map one to one.
/// </summary>
[System.Serializable]
public class ServerBookStruct
{
	public string abPath;
	public string xmlPath;
	public ChapterInfo[] chapterList;
}

/// <summary>
/// 章节信息
/// </summary>
[System.Serializable]
public class ChapterInfo
{
	public string chapterName;
	/// <summary>
	/// Every target in this array belongs to the chapter named above.
	/// </summary>
	public TargetInfo[] targetList;
}
/// <summary>
/// 点集合信息
/// </summary>
[System.Serializable]
public class TargetInfo
{
	public string targetId;
	public string targetName;
}
