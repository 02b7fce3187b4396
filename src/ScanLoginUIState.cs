/*
 * Reads a QR code from the device camera and, once the user confirms, posts the code text and the
 * current user name to the code-login URL. While scanning, every 15th Update copies a centred
 * square of the camera image into a Color32 buffer. It then hands that buffer to a BarcodeReader
 * on a background task through Loom.RunAsync. When a code is found, the task sets the shared
 * decoding flag and dataText. A later sampled frame on the main thread sees the flag and switches
 * to the confirm panel. Confirming starts a coroutine that reads the JSON reply, and cancelling
 * resumes scanning.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZXing;

public class ScanLoginUIState : UGUIStateBehavier {

    public GameObject scanningFrame;      //显示扫描框架

    public GameObject confirmLogin;    //显示确认二维码按钮

    /// <summary>
    /// Counts Update calls while scanning; only every 15th call samples the camera.
    /// </summary>
    private int framerate;              // 帧计数
    private bool isScaning;             // 是否正在扫描
    /// <summary>
    /// Set true by the background task once a code is read. The main thread reads it to stop
    /// sampling and show the result, and OnEnter and cancelling reset it.
    /// </summary>
    private bool decoding;              // 是否正在解码

    private int W;
    private int H;
    private int WxH;
    /// <summary>
    /// blockWidth is computed once and then kept, even across later entries to this state. It comes
    /// from the first camera size whose sides both exceed 100 pixels.
    /// </summary>
    private bool isInit = false; //是否已经初始化
    /// <summary>
    /// Side of the square read from the camera. It stays 350 until replaced by two thirds of the
    /// shorter camera side, e.g. 720x1280 gives 480.
    /// </summary>
    private int blockWidth = 350;            // 指定截取的宽度 得到较清晰的图像扫描
    Color[] orginalc;                        // 截取的原始二维码区域颜色值
    /// <summary>
    /// Allocated once with blockWidth squared entries and reused for every sample.
    /// </summary>
    Color32[] targetColorARR;                // 转换为灰度图后的颜色值，用于解码的输入
    BarcodeReader barReader;                 // 解码器
    string dataText;                            // 解码后的二维码内容用此变量

    public DeviceCameraController e_DeviceController;

    void Awake()
    {
        Init(StateMachineManager.Instance.UIFSM);
        UIFSM.State("ScanLoginUIState").On("GoBookUser").Enter("UserUIState");
        barReader = new BarcodeReader();                     //构建解码器
        // These settings make the reader also try rotated images and light-on-dark codes.
        barReader.AutoRotate = true;
        barReader.TryInverted = true;
        gameObject.SetActive(false);
    }

    //开始扫描二维码
    public override void OnEnter(string prevState)
    {
        gameObject.SetActive(true);

        scanningFrame.SetActive(true);
        confirmLogin.SetActive(false);
        framerate = 0;
        dataText = null;
        isScaning = true;
        decoding = false;

        // The camera controller is started on enter and stopped and hidden on exit, so it works
        // only while this state is active.
        e_DeviceController.gameObject.SetActive(true);
        e_DeviceController.StartWork();                /// 会截获Update方法
    }

    public override void OnExit(string nextState)
    {
        gameObject.SetActive(false);

        e_DeviceController.StopWork();                   /// 停止获得摄像头图像
        e_DeviceController.gameObject.SetActive(false);

    }


    void Update()
    {

        if (isScaning == true)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Onclick_BackBtn();
            }
                          
            // The post-increment tests the old value. Since OnEnter resets the counter to 0, the
            // first Update samples, and then every 15th call after it.
            if (framerate++ % 15 == 0)
            {
                Debug.Log("正在扫描二维码");
                // 判断摄像头是可用，解码线程是否是空闲

                if (e_DeviceController.isPlaying && !decoding)
                {
                    W = e_DeviceController.dWebCam.Width();
                    H = e_DeviceController.dWebCam.Height();

                    // A camera side under 100 pixels returns early, which also skips the result
                    // check below for this frame.
                    if (W < 100 || H < 100)
                    {
                        return;
                    }

                    if (!isInit && W>100 && H>100)
                    {
                        blockWidth = (int)(Math.Min(W, H) / 3f * 2f);
                        isInit = true;
                    }



                    if (targetColorARR == null)     // 分配总内存
                        targetColorARR = new Color32[blockWidth * blockWidth];

                    // Example: W=720, H=1280 and blockWidth=480 give W_Start=120 and H_Start=400,
                    // which centres the square.
                    int W_Start = (W - blockWidth) >> 1;    //  >>运算符： 右移，等同于 /2
                    int H_Start = (H - blockWidth) >> 1;    // 方框左下角在W中的起始坐标

                    orginalc = e_DeviceController.dWebCam.GetPixels(W_Start, H_Start, blockWidth, blockWidth); //截取框内的摄像图像。


                    // Each float channel in 0..1 becomes a byte in 0..255, and alpha is forced to
                    // 255. Pixel (i, j) sits at index i + j*blockWidth, row by row as GetPixels
                    // returns them.
                    for (int i = 0; i != blockWidth; i++)      //把颜色进行灰度化
                    {
                        for (int j = 0; j != blockWidth; j++)
                        {
                            targetColorARR[i + j * blockWidth].r = (byte)(orginalc[i + j * blockWidth].r * 255);
                            targetColorARR[i + j * blockWidth].g = (byte)(orginalc[i + j * blockWidth].g * 255);
                            targetColorARR[i + j * blockWidth].b = (byte)(orginalc[i + j * blockWidth].b * 255);
                            targetColorARR[i + j * blockWidth].a = 255;                   //原始32位图像是rgba存储颜色信息，改为0显示透明，255显示原始颜色
                        }
                    }


                    // Decoding runs off the main thread. Only a non-null result sets decoding, so
                    // frames without a code leave it false and sampling continues.
                    Loom.RunAsync(() =>
                    {
                        try
                        {
                            // 在线程中解码截取的图像
                            Result result = barReader.Decode(targetColorARR, blockWidth, blockWidth);
                            if (result != null)
                            {
                                decoding = true;
                                dataText = result.Text;
                                Debug.Log("二维码扫描成功：" + dataText);
                            }
                        }
                        catch (Exception e)
                        {
                            decoding = false;
                        }
                    });

                }


                // This check runs on sampled frames only, so the confirm panel appears on a
                // sampled frame after the task has set the flag.
                if (decoding)   //输出结果
                {
                    QrCodeRecognitionSuccessful();
                }
            }

        }

    }

    // 读出结果后的响应：显示确认登录和解除解码线程的占领
    public void QrCodeRecognitionSuccessful()
    {
        UnitySingleton<UIManager>.Instance.myTipsPnael.ShowTip("扫码成功");

        // With isScaning false, Update neither samples nor reacts to Escape until cancelling or
        // re-entry.
        isScaning = false;
        scanningFrame.SetActive(false);
        confirmLogin.SetActive(true);
    }

    // 返回退出
    public void Onclick_BackBtn()
    {
        UIFSM.Trigger("GoBookUser");
    }

    // 确认登录
    public void Onclick_ConfirmLogin()
    {
        // sid carries the decoded QR text. The waiting text stays visible until the coroutine
        // ends.
        form = new WWWForm();
        form.AddField("sid", dataText);
        form.AddField("username", UnitySingleton<MainManager>.Instance.myUser.userName);
        www = new WWW(MainManager.codeLoginUrl, form);
        Debug.Log("登录:" + www.url);
        UnitySingleton<UIManager>.Instance.myTipsPnael.ShowWaitNatText("正在登录");
        StartCoroutine(WaitForRequestLogin(www));
    }

    private WWW www;
    private WWWForm form;
    IEnumerator WaitForRequestLogin(WWW www)
    {
        yield return www;
        if (www.error == null)
        {
            Debug.Log(www.text);

            Hashtable packet = MiniJSON.jsonDecode(www.text) as Hashtable;
            // Only a reply whose code field is "1" counts as success, and then the machine returns
            // to the user screen.
            if (packet["code"].ToString() == "1")
            {
                UIFSM.Trigger("GoBookUser");
                UnitySingleton<UIManager>.Instance.myTipsPnael.ShowTip("扫码登录成功");
            }
            else
            {
                UnitySingleton<UIManager>.Instance.myTipsPnael.ShowTip("扫码登录失败");
            }

        }
        else
        {
            Debug.Log("failed to requet" + www.error);
            UnitySingleton<UIManager>.Instance.myTipsPnael.ShowErrorTips("连接错误：" + www.error);
        }

        // The waiting text is hidden and the request disposed on every path.
        UnitySingleton<UIManager>.Instance.myTipsPnael.HideWaitNatText();
        www.Dispose();

    }

    //  取消登录
    public void Onclick_CancelLogin()
    {
        // Both flags and panels are reset so sampling and decoding start again. dataText keeps the
        // old text until the next successful read.
        isScaning = true;
        decoding = false;
        scanningFrame.SetActive(true);
        confirmLogin.SetActive(false);
    }
}
