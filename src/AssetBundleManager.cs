/*
 * Gets a book's asset bundle either from the cached copy under the persistent data path or by
 * downloading it. LoadLocalBundle compares the cached file's MD5 with the name at the end of the
 * download URL. On a match it hands the loaded bundle to the AR manager. A missing file starts the
 * download coroutine, while a mismatch only shows the download UI. NatDownloadBookAssetBundle
 * reports progress and speed, writes the bytes to disk, marks the book as localized in the shelf
 * list and the current book record, and saves the shelf JSON.
 */
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

public class AssetBundleManager : UnitySingleton<AssetBundleManager>
{
    public string localPath;
    /// <summary>
    /// Kept in a field rather than a local so CancelDownload can dispose of the request the
    /// download coroutine started.
    /// </summary>
    private WWW wwwNat;
    // Use this for initialization
    void Start()
    {
    }
    private void StartBundle()
    {
    }

    public void TryGetBundle(BookInfo _bookInfo)
    {
        StartCoroutine(LoadLocalBundle(_bookInfo));
    }

    IEnumerator LoadLocalBundle(BookInfo _bookInfo)
    {
        string natPath = _bookInfo.downloadUrl;
        string[] natPath_Split = natPath.Split("/".ToCharArray());
        // Last path segment of the URL: for ".../abc123.u3d" this is "abc123.u3d", and the next
        // line drops the final four characters, leaving "abc123" as the expected hash.
        string natMd5_temp = natPath_Split[natPath_Split.Length - 1];
        string natMd5 = natMd5_temp.Remove(natMd5_temp.Length - 4, ".u3d".Length);           //数据库文件的Md5
        Debug.Log("natPath:" + natPath);
        Debug.Log("natMd5:" + natMd5);

        localPath = "file:///" + Application.persistentDataPath + "/" + _bookInfo.bookId + ".u3d";
        string localFilePath = Application.persistentDataPath + "/" + _bookInfo.bookId + ".u3d";      //book_id为本地Ab包路径
        Debug.Log(localPath);

        if (!File.Exists(localFilePath))
        {
            UnitySingleton<UIManager>.Instance.myTipsPnael.HideWaitNatText();
            StartNatDownloadBookAssetBundle(_bookInfo);
            yield break;
        }

        WWW wwwLocal = new WWW(localPath);
        while (!wwwLocal.isDone)
        {
            Debug.Log(wwwLocal.progress);
            UnitySingleton<UIManager>.Instance.myTipsPnael.UpdataDownloadProcess(wwwLocal.progress);
            // Yields once per frame so the progress bar can redraw while the file loads.
            yield return new WaitForEndOfFrame();
        }

        if (wwwLocal.error != null)
        {
            Debug.Log("failed to requet" + wwwLocal.error);
            UnitySingleton<UIManager>.Instance.myTipsPnael.HideWaitNatText();
        }
        else if (wwwLocal.isDone)
        {
            UnitySingleton<UIManager>.Instance.myTipsPnael.ShowTip("本地书籍资源加载成功");
            byte[] content = wwwLocal.bytes;
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] md5Value = md5.ComputeHash(content);//对读取的文件内容进行MD5值计算 
            string md5Code = System.BitConverter.ToString(md5Value);
            // BitConverter gives dash-separated pairs like "0A-1B-..."; removing the dashes and
            // lowering the case gives the 32-character lowercase hex string that is compared with
            // the URL name.
            md5Code = md5Code.Replace("-", string.Empty).ToLower();//字母大小写  文件文件文件的md5码（16进制值）16进制转字符串并格式化

            Debug.Log("fileMD5:" + md5Code);      //本地文件的Md5

            // A stale cache is neither reloaded nor deleted here; the user is only sent to the
            // download UI.
            if (md5Code != natMd5)
            {
                UnitySingleton<UIManager>.Instance.myTipsPnael.HideWaitNatText();
                UnitySingleton<UIManager>.Instance.myBookMainUIState.ShowDownload();
            }
            else
            {
                AssetBundle ab = AssetBundle.LoadFromMemory(content);
                if (ab)
                {
                    UnitySingleton<ARManager>.Instance.StartAR(_bookInfo.bookId, ab);
                }
                else
                {
                    UnitySingleton<UIManager>.Instance.myTipsPnael.HideWaitNatText();
                }
            }
        }
        wwwLocal.Dispose();
    }

    public void StartNatDownloadBookAssetBundle(BookInfo _bookInfo)
    {
        // Started by name so that CancelDownload can stop it with the matching string overload of
        // StopCoroutine.
        StartCoroutine("NatDownloadBookAssetBundle", _bookInfo);
    }
    IEnumerator NatDownloadBookAssetBundle(BookInfo _bookInfo)
    {
        UnitySingleton<UIManager>.Instance.myTipsPnael.DownloadPanelEnter(CancelDownload);
        float timer = Time.time;
        string natBundleUrl = _bookInfo.downloadUrl;
        string downloadPath = Application.persistentDataPath + "/" + _bookInfo.bookId + ".u3d";
        UnitySingleton<UIManager>.Instance.myTipsPnael.SetDownloadTitle("下载资源");
        Debug.Log("下载地址：" + natBundleUrl);
        wwwNat = new WWW(natBundleUrl);
        while (wwwNat != null && !wwwNat.isDone)
        {
            UnitySingleton<UIManager>.Instance.myTipsPnael.UpdataDownloadProcess(this.wwwNat.progress);
            yield return new WaitForEndOfFrame();
        }
        if (wwwNat.error != null)
        {
            Debug.Log("failed to requet" + wwwNat.error);
            Singleton<DataStatisticsManager>.Instance.UploadbookDownFail(_bookInfo.bookId);
        }
        else if (wwwNat.isDone)
        {
            UnitySingleton<UIManager>.Instance.myTipsPnael.ShowTip("书籍资源下载成功");
            UnitySingleton<UIManager>.Instance.myTipsPnael.SetDownloadTitle("加载资源");
            byte[] bytes = wwwNat.bytes;
            // Bytes turned into megabytes and divided by seconds, so 2,097,152 bytes in 4 s logs
            // "0.50m/s".
            float bytesSpeed = bytes.Length / 1024f / 1024f / (Time.time - timer);
            Singleton<DataStatisticsManager>.Instance.UploadbookDownSpeed(_bookInfo.bookId, bytesSpeed.ToString("f2") + "m/s");
            // Loading the bytes as a bundle checks that they form an asset bundle before anything
            // is written to disk.
            AssetBundle ab = AssetBundle.LoadFromMemory(bytes);
            if (ab)
            {
                Debug.Log("下载读到AB包");
                // When the folder has to be created, there can be no older file, so the delete
                // runs only in the else branch.
                if (!Directory.Exists(Application.persistentDataPath))      //如果不存在ath目录 
                {
                    Directory.CreateDirectory(Application.persistentDataPath);             //就创建这个文件夹
                }
                else
                {
                    if (File.Exists(downloadPath))
                    {
                        File.Delete(downloadPath);                         //如果存在，就删除之前的文件，同一个对象的模型无法进行更新
                    }
                }
                UnitySingleton<UIManager>.Instance.myTipsPnael.SetDownloadTitle("保存资源到本地");
                File.WriteAllBytes(downloadPath, bytes);                     //将bytes内容写入path目录
                //修改当前书籍状态
                bool isOnShelf = false;
                foreach (var item in UnitySingleton<MainManager>.Instance.myBookListData.bookList)
                {
                    if (item.bookId == _bookInfo.bookId)
                    {
                        isOnShelf = true;
                        // Strips a fixed server URL prefix by its length and then the ".u3d"
                        // suffix, so prefix + "abc123.u3d" becomes "abc123", the hash stored on
                        // the shelf entry.
                        string tempMd5 = natBundleUrl.Remove(0, "http://203.0.113.15:8080/book/".Length);
                        tempMd5 = tempMd5.Remove(tempMd5.Length - 4, ".u3d".Length);    //UI显示的书籍的Md5（最新的）
                        item.bookMd5 = tempMd5;
                        item.bookState = BookState.Localized;
                        UnitySingleton<MainManager>.Instance.curBookInfo.bookMd5 = tempMd5;
                        UnitySingleton<MainManager>.Instance.curBookInfo.bookState = BookState.Localized;
                        Singleton<BookDataManager>.Instance.SaveLocalJson();
                        break;
                    }
                }
                if (isOnShelf == false)
                {
                    // A new BookInfo built from _bookInfo goes onto the shelf, and curBookInfo is
                    // updated the same way as in the loop above.
                    BookInfo bookInfo = new BookInfo(_bookInfo);
                    bookInfo.bookState = BookState.Localized;
                    string tempMd5 = natBundleUrl.Remove(0, "http://203.0.113.15:8080/book/".Length);
                    tempMd5 = tempMd5.Remove(tempMd5.Length - 4, ".u3d".Length);    //UI显示的书籍的Md5（最新的）
                    bookInfo.bookMd5 = tempMd5;
                    UnitySingleton<MainManager>.Instance.curBookInfo.bookMd5 = tempMd5;
                    UnitySingleton<MainManager>.Instance.curBookInfo.bookState = BookState.Localized;
                    UnitySingleton<MainManager>.Instance.myBookListData.bookList.Add(bookInfo);
                    Singleton<BookDataManager>.Instance.SaveLocalJson();
                }
                // The bundle was loaded only to check the bytes; Unload(true) releases it and any
                // objects loaded from it, leaving just the saved file.
                ab.Unload(true);
            }
            else
            {
                Debug.Log("下载的资源不是AB包");
                Singleton<DataStatisticsManager>.Instance.UploadbookDownFail(_bookInfo.bookId);
            }
        }
        wwwNat.Dispose();
        // Closes the download panel on both the error and the success path; a cancel skips it
        // because the coroutine is stopped.
        UnitySingleton<UIManager>.Instance.myTipsPnael.DownloadPanelExit();
    }
    public void CancelDownload()
    {
        Debug.Log("取消下载啦");
        // Stopping the coroutine skips its DownloadPanelExit, so the request is aborted here;
        // TipsPnael.DownloadCancel closes the panel after this handler.
        StopCoroutine("NatDownloadBookAssetBundle");
        wwwNat.Dispose();
    }
}
