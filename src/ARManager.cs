/*
 * Drives the AR session for one book. StartAR takes a book id and its asset bundle, writes the
 * bundle's Vuforia dataset files to persistent storage and enables Vuforia. ConfigTrackable then
 * loads and activates that dataset and attaches handlers to each trackable. When a target is
 * found, or a catalogue section button is pressed, FindTarget swaps to the AR page, spawns the
 * bundle prefab of that name, and pauses tracking until ResumeScan. LoadChapter fetches the book's
 * chapter list from the server and builds a catalogue with one toggle per chapter, each holding
 * section buttons. DestroyDataObject and QuitAR tear the dataset, catalogue and bundle down again,
 * and MyCompare is a standalone natural-order string comparer.
 */
using UnityEngine;
using UnityEngine.UI;
using Vuforia;
using System.IO;
using ObroVex.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;

public class ARManager : UnitySingleton<ARManager>
{
    /// <summary>
    /// 当前书的ab句柄
    /// </summary>
    public AssetBundle curBookAB;
    /// <summary>
    /// Vuforia组件
    /// </summary>
    public VuforiaBehaviour myVuforiaCom;

    /// <summary>
    /// Vuforia识别配置工具
    /// </summary>
    ObjectTracker tracker;
    /// <summary>
    /// Vuforia识别数据
    /// </summary>
    DataSet m_Dataset;

    /// <summary>
    /// Vuforia识别配置文件
    /// </summary>
    string vuforiaLoadPath;

    public string bookId;

    //所有模型父物体
    public Transform ImageTargetParentNode;
    //所有UI父物体
    public Transform canvasNode;

    public GameObject explosiveParticle;

    public GameObject myARPage;
    public GameObject scanPage;
    public GameObject subPage;

    [Tooltip("生成的目录按钮")]
    public GameObject chapterGo;
    public GameObject sectionHolder;
    public GameObject catalogueBtn;
    public GameObject catalogueParent;
    List<Toggle> sectionTolggles = new List<Toggle>();

    [Tooltip("存储目录按钮的字典")]
    Dictionary<string, GameObject> catalogueObj = new Dictionary<string, GameObject>();
    //是否允许加载模型
    bool allowSpawn = true;
    /// <summary>
    /// Vuforia stays disabled from start-up until StartAR has written a dataset for it; this needs
    /// the object tagged MainCamera to carry the VuforiaBehaviour.
    /// </summary>
    private void Awake()
    {
        GameObject Camera = GameObject.FindGameObjectWithTag("MainCamera");
        myVuforiaCom = Camera.GetComponent<VuforiaBehaviour>();
        myVuforiaCom.enabled = false;
    }

    /// <summary>
    /// Leaving the scan view builds the catalogue for the current bookId, so StartAR must have set
    /// it first.
    /// </summary>
    public void StopScan()
    {
        LoadChapter();//加载目录
    }
    public void StartScan()
    {
    }
    public void PauseScan()
    {
        // Uses the tracker cached by ConfigTrackable, so that coroutine must have reached its
        // tracker lookup before this is called.
        tracker.Stop();

    }
    public void ResumeScan()
    {
        // Reopens the spawn gate that FindTarget closes; no other method here sets it back to
        // true.
        allowSpawn = true;
        TrackerManager.Instance.GetTracker<ObjectTracker>().Start();
    }

    public void FindTarget(string targetName)
    {
        // Only the first target after a resume spawns anything; later calls are ignored until
        // ResumeScan.
        if (allowSpawn)
        {
            scanPage.SetActive(false);
            myARPage.SetActive(true);

            if (UnitySingleton<UIManager>.Instance.mySelectImageUIState.gameObject.activeSelf)
            {
                UnitySingleton<UIManager>.Instance.mySelectImageUIState.Onclick_BackBtn();
                UnitySingleton<UIManager>.Instance.myScanUIState.gameObject.SetActive(false);
            }
            // StartCoroutine runs the body only up to its first yield, which is a one-frame wait,
            // so the prefab is spawned after tracking has been paused and the gate closed.
            StartCoroutine(InstantiateLocalObject(targetName));
            PauseScan();//暂停识别
            allowSpawn = false;
        }
    }
    /// <summary>
    /// 实例化本地模型
    /// </summary>
    /// <param name="objectName"></param>
    /// <returns></returns>
    public IEnumerator InstantiateLocalObject(string objectName)
    {
        // Yielding an object that is not a yield instruction only waits one frame; it does not
        // wait for any loading.
        yield return curBookAB;   
        // A name missing from the bundle ends the coroutine without a model, leaving the AR page
        // shown.
        if (curBookAB.Contains(objectName))
        {
            // The particle effect runs for 0.4 seconds before the model is created under
            // canvasNode.
            explosiveParticle.SetActive(true);
            yield return new WaitForSeconds(0.4f);
            Debug.Log("包里有这个预制体");
            UnitySingleton<MainManager>.Instance.myTarget = Instantiate(curBookAB.LoadAsset(objectName) as GameObject, canvasNode);
            // The bundle prefab must contain a ObbetiaARTarget in its children, or target is null
            // and ConfigTargetUI throws.
            ObbetiaARTarget target = UnitySingleton<MainManager>.Instance.myTarget.GetComponentInChildren<ObbetiaARTarget>();
            UnitySingleton<ARPage>.Instance.ConfigTargetUI(target.playBtn, target.isMultiplePrincipleAnimation, target.openBtn, target.infoBtn,target.backgroundBtn, target.assembleBtn,target.anyCuttingBtn, target.dropShadowBtn);
            //重置视角
            UnitySingleton<RotateControl>.Instance.ResetCamera();
        }
    }

    // 开启关闭闪光灯
    public bool SwitchFlash(bool isTurnOn)
    {
        // Returns whether the camera device accepted the torch mode, so callers can keep a flash
        // toggle in step.
        return CameraDevice.Instance.SetFlashTorchMode(isTurnOn);
    }

    #region 载入Vuforia

    /// <summary>
    /// The bundle must contain TextAssets named bookId + ".xml" and bookId + ".bytes". For bookId
    /// "42" they are written to persistentDataPath as 42.xml and 42.dat, because Vuforia loads the
    /// XML together with the .dat file of the same name in the same folder.
    /// </summary>
    public void StartAR(string _bookId, AssetBundle _ab)
    {
        bookId = _bookId;
        curBookAB = _ab;

        //首先拷贝配置文件并载入，然后初始化
        TextAsset tx = _ab.LoadAsset(_bookId + ".xml") as TextAsset;
        TextAsset datAsset = _ab.LoadAsset(_bookId + ".bytes") as TextAsset;
        string oldPath = Application.persistentDataPath;
        string xmlPath = oldPath + "/" + _bookId + ".xml";
        if (System.IO.File.Exists(xmlPath)) { System.IO.File.Delete(xmlPath); }
        System.IO.File.WriteAllBytes(xmlPath, tx.bytes);

        // The binary half is kept in the bundle with a .bytes extension, which Unity imports as a
        // TextAsset, and gets its .dat name only on disk.
        string datPath = oldPath + "/" + _bookId + ".dat";
        if (System.IO.File.Exists(datPath)) { System.IO.File.Delete(datPath); }
        System.IO.File.WriteAllBytes(datPath, datAsset.bytes);

        vuforiaLoadPath = Application.persistentDataPath + "/" + _bookId + ".xml";
        // Vuforia is enabled only once both dataset files exist on disk.
        myVuforiaCom.enabled = true;

        //初始化
        StartCoroutine(ConfigTrackable());
    }

    IEnumerator ConfigTrackable()
    {

        // The waiting text stays up for the whole setup and is hidden at the end on every path,
        // failures included.
        UnitySingleton<UIManager>.Instance.myTipsPnael.ShowWaitNatText(string.Empty);
        // Waits for the camera device to start before the tracker is queried.
        yield return CameraDevice.Instance.Start();
        tracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
        if (tracker == null)
        {
            // Without an ObjectTracker the book is abandoned: QuitAR clears the data and unloads
            // the bundle.
            QuitAR();
            Debug.LogError("ObjectTracker==null");
        }
        else
        {
            m_Dataset = tracker.CreateDataSet();
            bool isLoad = false;
            // STORAGE_ABSOLUTE makes Vuforia read vuforiaLoadPath as a full file path.
            isLoad = m_Dataset.Load(vuforiaLoadPath, VuforiaUnity.StorageType.STORAGE_ABSOLUTE);
            Debug.Log($"{vuforiaLoadPath}:{isLoad}");
            if (isLoad)
            {
                tracker.Stop();//识别数据集前务必先停
                tracker.ActivateDataSet(m_Dataset);//激活数据集
                // Every trackable behaviour known to the state manager is moved under
                // ImageTargetParentNode and renamed to its trackable name, so scene object names
                // match the dataset's target names.
                IEnumerable<TrackableBehaviour> behaviours = TrackerManager.Instance.GetStateManager().GetTrackableBehaviours();
                foreach (var b in behaviours)
                {
                    b.transform.parent = ImageTargetParentNode;
                    b.gameObject.name = b.TrackableName;
                    //给鼠标识别事件添加事件，如果想通过脚本来修改物体，就需要给携带模型的识别TrackableBehaviour添加TuringTrackableEventHandler脚本
                    b.gameObject.AddComponent<ObbetiaTrackableEventHandler>();
                    b.gameObject.AddComponent<TurnOffBehaviour>();
                }
                // Tracking restarts only after the handlers are attached, and then the UI moves on
                // to the scan view.
                tracker.Start();
                Debug.Log("识别配置结束");

                UnitySingleton<UIManager>.Instance.myBookMainUIState.GotoScanUI();
            }
            else
            {
                // A dataset that fails to load also ends the session through QuitAR.
                QuitAR();
            }
        }
        UnitySingleton<UIManager>.Instance.myTipsPnael.HideWaitNatText();
    }

    public void LoadChapter()
    {
        // The request carries the current bookId as a query parameter, for example ?bookId=42.
        WWW www = new WWW(MainManager.myBookChapterUrl + "?bookId=" + bookId);
        StartCoroutine(WaitChapterLoad(www));
    }

    IEnumerator WaitChapterLoad(WWW www)
    {
        yield return www;
        // A request error is only logged; the catalogue stays empty but the toggle reset below
        // still runs.
        if (www.error != null)
        {
            Debug.Log("failed to requet" + www.error);
        }
        else
        {
            if (www.isDone)
            {
                Debug.Log("www.text：" + www.text);
                BookListData bookListData = UnitySingleton<MainManager>.Instance.myDecoder.BookListDecoder(www.text);
                if (!bookListData.bizSucc)
                {
                    Debug.Log("服务器请求报错：" + bookListData.errMsg);
                }
                else
                {
                    // Each chapter entry gets a chapter toggle and a holder of section buttons,
                    // and the toggle shows or hides that holder.
                    foreach (Hashtable book in bookListData.listObject)
                    {
                        //生产章节
                        GameObject catalogue3d = GameObject.Instantiate(chapterGo, catalogueParent.transform);

                        //生产节点
                        GameObject holer = GameObject.Instantiate(sectionHolder, catalogueParent.transform);

                        catalogue3d.GetComponent<PublisherState>().SetName((string)book["chapterName"]);

                        //循环生产按钮
                        ArrayList secitonList = (ArrayList)book["sectionList"];
                        foreach (Hashtable section in secitonList)
                        {
                            //生成节按钮
                            GameObject sectionBtn = Instantiate(catalogueBtn, holer.transform);
                            sectionBtn.transform.Find("Text").gameObject.GetComponent<Text>().text = (string)section["sectionName"];

                            // Each section button calls FindTarget with its modelId, so it spawns
                            // a model the same way a scanned target does and is blocked in the
                            // same way while allowSpawn is false.
                            sectionBtn.GetComponent<Button>().onClick.AddListener(() =>
                            {
                                FindTarget((string)section["modelId"]);

                            });

                            // The toggle listener and list entry are added once per section, so a
                            // chapter with three sections registers its toggle three times, and a
                            // chapter with no sections gets no listener at all.
                            if (catalogue3d)
                            {
                                catalogue3d.GetComponent<Toggle>().onValueChanged.AddListener((bool isOn) =>
                                {
                                    holer.SetActive(isOn);
                                });

                                sectionTolggles.Add(catalogue3d.GetComponent<Toggle>());
                            }
                        }
                    }
                }
            }
        }
        // After a short wait every registered chapter toggle is switched off; toggles that were on
        // then hide their section holders through the listeners.
        yield return new WaitForSeconds(0.1f);
        SetToggleOff();
    }

    /// <summary>
    /// 将所有的Toggle设为false
    /// </summary>
    public void SetToggleOff()
    {
        foreach (Toggle tl in sectionTolggles)
        {
            tl.isOn = false;
        }
    }

    /// <summary>
    /// 清除本书的识别数据
    /// </summary>
    public void DestroyDataObject(bool isNeedEnable = false)
    {
        try
        {
            // The tracker is fetched again here instead of using the cached field. Any exception
            // in this block, such as from a missing tracker, is logged and teardown carries on
            // past the catch.
            ObjectTracker tracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
            IEnumerable<DataSet> dataSets = tracker.GetActiveDataSets();
            DestroyCatalogueObj();
            //如果当前已经加载了数据
            if (dataSets != null)
            {
                //清空所有的识别数据
                List<DataSet> activeDataSets = new List<DataSet>(dataSets);
                // The active sets are copied into a list first, so deactivating them does not
                // change the sequence being walked.
                while (activeDataSets.Count > 0)
                {
                    DataSet data = activeDataSets[0];
                    activeDataSets.Remove(data);
                    tracker.DeactivateDataSet(data);
                    //销毁数据集
                    tracker.DestroyDataSet(data, false);
                    IEnumerable<Trackable> trackables = data.GetTrackables();
                    foreach (Trackable trackable in trackables)
                    {
                        TrackerManager.Instance.GetStateManager().DestroyTrackableBehavioursForTrackable(trackable, true);
                    }
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log(e.ToString());
        }

        // Passing true leaves the VuforiaBehaviour enabled; the default disables it, as at
        // start-up.
        if (!isNeedEnable)
        {
            myVuforiaCom.enabled = false;
        }
        Debug.Log("是否关闭");

    }
    /// <summary>
    /// 销毁本书目录生成的按钮
    /// </summary>
    public void DestroyCatalogueObj()
    {
        // Destroy takes effect at the end of the frame, so childCount stays fixed during the loop
        // and every child is removed.
        for (int i = 0; i < catalogueParent.transform.childCount; i++)
        {
            Destroy(catalogueParent.transform.GetChild(i).gameObject);
        }
        // The toggle list is emptied along with the objects, so SetToggleOff never reaches
        // destroyed toggles.
        sectionTolggles.Clear();
    }

    /// <summary>
    /// Sorts array[start..end] in place, both ends inclusive, by filling holes around the first
    /// element as the pivot. For {3,1,2} the pivot 3 ends in slot 2, giving {2,1,3}, and then the
    /// left range {2,1} is sorted. An empty or one-element range returns at once.
    /// </summary>
    void QuickSort(int[] array, int start, int end)
    {
        if (start >= end)
        {
            return;
        }
        //这个轴的定位要非常准确,若val = array[end],那么start应该++,easy

        int val = array[start];
        int s = start, e = end;
        while (s < e)
        {
            while (s < e && array[e] >= val)
            {
                e--;
            }
            array[s] = array[e];
            while (s < e && array[s] <= val)
            {
                s++;
            }
            array[e] = array[s];
        }
        array[s] = val;
        QuickSort(array, start, s - 1);
        QuickSort(array, s + 1, end);
    }

    #endregion


    /// <summary>
    /// Unloading with true also unloads every asset already loaded from the bundle, so curBookAB
    /// cannot be used again until StartAR supplies another.
    /// </summary>
    public void QuitAR()
    {
        DestroyDataObject();
        curBookAB.Unload(true);
    }

}

/// <summary>
/// Natural-order comparer: runs of digits are compared as whole numbers and other characters by
/// their UTF-16 code. So "a2" sorts before "a10", where ordinal comparison would put "a10" first.
/// </summary>
public class MyCompare : IComparer<string>
{
    public int Compare(string x, string y)
    {
        if (x == null || y == null)
        {
            throw new ArgumentException("Parameters can't be null");
        }
        char[] arr1 = x.ToCharArray();
        char[] arr2 = y.ToCharArray();
        int i = 0, j = 0;
        while (i < arr1.Length && j < arr2.Length)
        {
            // Digit runs with equal value, such as "01" and "1", fall through, and comparison
            // continues after them.
            if (Char.IsDigit(arr1[i]) && Char.IsDigit(arr2[j]))
            {
                string s3 = String.Empty;

                while (i < arr1.Length && Char.IsDigit(arr1[i]))
                {
                    s3 += arr1[i];
                    i++;
                }
                string s4 = String.Empty;
                while (j < arr2.Length && Char.IsDigit(arr2[j]))
                {
                    s4 += arr2[j];
                    j++;
                }
                // BigInteger holds a digit run of any length.
                if (System.Numerics.BigInteger.Parse(s3) > System.Numerics.BigInteger.Parse(s4)) return 1;
                if (System.Numerics.BigInteger.Parse(s3) < System.Numerics.BigInteger.Parse(s4)) return -1;
            }
            else
            {
                if (arr1[i] > arr2[j]) return 1;
                if (arr1[i] < arr2[j]) return -1;
                i++;
                j++;
            }
        }
        // The string with characters left after the other ends sorts after it ("a01" before "a1b");
        // otherwise the longer one sorts after ("a01" vs "a1" returns 1).
        if (i < arr1.Length) return 1;
        if (j < arr2.Length) return -1;
        if (arr1.Length == arr2.Length) return 0;
        else
        {
            return arr1.Length > arr2.Length ? 1 : -1;
        }
    }
}
