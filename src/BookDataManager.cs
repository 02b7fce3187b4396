/*
 * Keeps the bookshelf list and the cover images on disk. On startup it puts an empty shelf on
 * MainManager, then reads localbooklist.json from the JsonTest folder under the persistent data
 * path. If that file has text, its contents replace the shelf; SaveLocalJson writes the shelf
 * back. The default shelf is read the same way from streaming assets into a separate field. Cover
 * images are cached in an ImageCache folder, each under a file name made from its URL's string
 * hash. A list of books is split into cached and uncached ones, and two coroutines load them side
 * by side.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;

/// <summary>
/// 贝壳数据管理器
/// </summary>
public class BookDataManager : Singleton<BookDataManager>
{
    private string folderPath = "/JsonTest/";
    private string localBookListName = "localbooklist.json";
    private string localChapter1 = "localchapter1.json";
    private string defaultBookListName = "defaultbooklist.json";

    public string localJsonPath;
    public Sprite loadingPic;
    public bool isLocalImage = false;

    private XmlSaver xs = new XmlSaver();

    public void Awake()
    {
        // Created before anything is read so myBookListData is not null even when no local JSON
        // exists yet or the file is empty.
        UnitySingleton<MainManager>.Instance.myBookListData = new LocalBookListData();
        localJsonPath = Application.persistentDataPath + folderPath + localBookListName;
        InitPic();
    }

    private void Start()
    {
        LoadLocalBookList();
    }

    /// <summary>
    /// 加载本地书架数据，将Json转换成类
    /// </summary>
    public void LoadLocalBookList()
    {
        if (!Directory.Exists(Application.persistentDataPath + "/JsonTest"))
        {
            Directory.CreateDirectory(Application.persistentDataPath + "/JsonTest");      //存放书架JSON的文件夹
        }
        Debug.Log(localJsonPath);
        // Called without a callback; if the file is missing, the empty shelf from Awake stays in
        // place.
        LocalJsonToClass(localJsonPath);
    }

    /// <summary>
    /// 加载默认书架数据，将Json转换成类
    /// </summary>
    public void LoadDefaultBookList()
    {
        // The default list ships in the streaming assets folder; File.Exists reads it where that is a
        // plain folder (not inside an Android APK, whose jar:file URL it does not resolve).
        string path = Application.streamingAssetsPath + folderPath + defaultBookListName;
        Debug.Log(path);
        if (File.Exists(path))
        {
            //创建流
            StreamReader sr = new StreamReader(path);
            if (sr == null)            //找不到这个文件的话
            {
                return;                //直接返回
            }
            //一次性读取所有文本
            string data = sr.ReadToEnd();
            sr.Close();
            if (data.Length > 0)        //如果读到了这个文件
            {
                // Only the default shelf field is set here; the user's shelf in myBookListData is
                // untouched.
                UnitySingleton<MainManager>.Instance.defaultBookListData = LocalBookListData.CreateFromJSON(data);   //为默认球调数据赋值
            }
            Debug.Log("默认书籍加载完成");
        }
    }
    /// <summary>
    /// 把Json文件转换成类（书架相关信息）
    /// </summary>
    public void LocalJsonToClass(string path, UnityAction loadComplete = null)    //可以传一个参数也可以不传参数
    {
        //如果文件存在的话
        if (File.Exists(path))
        {
            //创建流
            StreamReader sr = new StreamReader(path);
            if (sr == null)            //找不到这个文件的话
            {
                return;                //直接返回
            }
            //一次性读取所有文本
            string data = sr.ReadToEnd();
            sr.Close();
            if (data.Length > 0)        //如果读到了这个文件
            {
                // An empty file keeps whatever shelf was already loaded; only non-empty text
                // replaces it.
                UnitySingleton<MainManager>.Instance.myBookListData = LocalBookListData.CreateFromJSON(data);
            }
        }
        // The callback runs whether or not the file existed, so callers learn that loading ended
        // even when nothing was read.
        if (loadComplete != null)
        {
            loadComplete();
        }
    }
    /// <summary>
    /// 把当前类转换成Json文件保存到本地
    /// </summary>
    public void SaveLocalJson()
    {
        string strJson = UnitySingleton<MainManager>.Instance.myBookListData.SaveToString();  //把类转成Json
        // WriteAllText replaces the whole file, so the JSON holds the full current shelf rather
        // than appended entries.
        File.WriteAllText(localJsonPath, strJson, Encoding.UTF8);             //把类里的书架数据存进本地地址（以覆盖相加的方式）
    }
    public void CreatLocalJson(LocalBookListData localInfo, string jsonPath)
    {
        string strJson = localInfo.SaveToString();  //把类转成Json
        File.WriteAllText(jsonPath, strJson, Encoding.UTF8);             //把类里的书架数据存进本地地址（以覆盖相加的方式）
    }


    #region 获取网络图片资源
    /// <summary>
    /// 判断图片缓存路径存在不存在
    /// </summary>
    public void InitPic()
    {
        if (!Directory.Exists(Application.persistentDataPath + "/ImageCache/"))      //如果不存在path目录 
        {
            Directory.CreateDirectory(Application.persistentDataPath + "/ImageCache/");             //就创建这个文件夹
        }
    }

    /// <summary>
    /// 判断图片本地缓存存不存在，
    /// </summary>
    /// <param name="_books"></param>
    public void SetAsyncImage(List<OneBook> _books)
    {
        List<OneBook> _netBooks = new List<OneBook>();
        List<OneBook> _localBooks = new List<OneBook>();

        for (int i = 0; i < _books.Count; i++)
        {
            _books[i].bookImg.sprite = loadingPic;
            // The cache file name is the URL's GetHashCode value with no extension, the same name
            // that DownloadImages writes and LoadLocalImages reads.
            if (!File.Exists(path + _books[i].myBookInfo.bookImg.GetHashCode()))
            {
                _netBooks.Add(_books[i]);     //不存在则加载网络图片
            }
            else
            {
                _localBooks.Add(_books[i]);      //否则加载本地图片
            }
        }
        // Both coroutines start at once and interleave, but each works through its own list in
        // order, one request at a time.
        StartCoroutine(DownloadImages(_netBooks));

        StartCoroutine(LoadLocalImages(_localBooks));
    }

    private IEnumerator DownloadImages(List<OneBook> _books)
    {
        for (int i = 0; i < _books.Count; i++)
        {
            string url = _books[i].myBookInfo.bookImg;
            Image image = _books[i].bookImg;
            WWW www = new WWW(url);                      //网络调用资源
            yield return www;                                        //获取出来
            Texture2D tex2d = www.texture;

            // A failed download's texture is only the engine's error picture, so nothing is cached
            // and the loading picture stays.
            if (www.error == null && tex2d)
            {
                // Re-encoded as PNG, so the cached file is a PNG whatever format the server sent.
                byte[] bytes = tex2d.EncodeToPNG();                  //把这个图片流转换为字节流文件，以便于存放到本地
                System.IO.File.WriteAllBytes(path + url.GetHashCode(), bytes);   //存到本地
                                                                                 //从图片创建一个精灵对象
                Sprite temp = Sprite.Create(tex2d, new Rect(0, 0, tex2d.width, tex2d.height), new Vector2(0, 0));
                // The sprite covers the whole texture, and pivot (0,0) puts its origin at the
                // bottom-left corner.
                image.sprite = temp;                                             //将图片对象赋值到UI界面的图片上
                // Only a successful download triggers OnImageLoadEnd; after a failure that book
                // keeps showing loadingPic and gets no callback.
                _books[i].OnImageLoadEnd();
            }
        }
    }

    private IEnumerator LoadLocalImages(List<OneBook> _books)
    {
        for (int i = 0; i < _books.Count; i++)
        {
            string url = _books[i].myBookInfo.bookImg;
            Image image = _books[i].bookImg;
            string filePath = "file:///" + path + url.GetHashCode();           //图片的路径（本地保存的）
            Debug.Log("获取本地图片:" + url.GetHashCode());
            WWW www = new WWW(filePath);
            yield return www;
            Texture2D texture = www.texture;
            Sprite m_sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));
            image.sprite = m_sprite;
            // Unlike DownloadImages, this calls OnImageLoadEnd for every cached book.
            _books[i].OnImageLoadEnd();
        }
    }
    /// <summary>
    /// 通过Json配置文件加载本地图片
    /// </summary>
    /// <param name="url"></param>
    /// <param name="image"></param>
    public void SetAsyncImage(string url, Image image)
    {
        // The loading picture shows until one of the coroutines below replaces it.
        image.sprite = loadingPic;
        Debug.Log("Imageurl:" + url);
        if (!File.Exists(path + url.GetHashCode()))                 //如果文件不存在就加载网络图片并存储
        {
            StartCoroutine(DownloadImage(url, image));
        }
        else                                                            //否者直接本地读取图片即可
        {
            StartCoroutine(LoadLocalImage(url, image));
        }
    }
    //异步加载网络图片资源
    IEnumerator DownloadImage(string url, Image image)
    {
        Debug.Log("downloading new image:" + path + url.GetHashCode());
        WWW www = new WWW(url);                      //网络调用资源
        yield return www;                                        //获取出来
        Texture2D tex2d = www.texture;

        if (www.error == null && tex2d)
        {
            byte[] bytes = tex2d.EncodeToPNG();                  //把这个图片流转换为字节流文件，以便于存放到本地
            System.IO.File.WriteAllBytes(path + url.GetHashCode(), bytes);   //存到本地
            //从图片创建一个精灵对象
            Sprite temp = Sprite.Create(tex2d, new Rect(0, 0, tex2d.width, tex2d.height), new Vector2(0, 0));

            // This single-image path calls no completion callback on either branch.
            image.sprite = temp;                                             //将图片对象赋值到UI界面的图片上
        }
    }
    IEnumerator LoadLocalImage(string url, Image image)
    {
        string filePath = "file:///" + path + url.GetHashCode();           //图片的路径（本地保存的）
        Debug.Log("获取本地图片:" + filePath);
        WWW www = new WWW(filePath);
        yield return www;
        Debug.Log("获取本地图片2:" + filePath);
        Texture2D texture = www.texture;
        Sprite m_sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));
        image.sprite = m_sprite;
    }

    public string path
    {
        get
        {
            // Rebuilt on each access; InitPic in Awake creates the folder before any image is
            // written there.
            return Application.persistentDataPath + "/ImageCache/";
        }
    }
    #endregion
}
