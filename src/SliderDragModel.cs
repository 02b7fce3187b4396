/*
 * Treats a slider as a spring-back control that turns or moves ARPage's cutting plane. On press,
 * OnPointDownAction shows the slider's background and fill, stops the target's auto-rotation and
 * calls ViewButtonImageFrame. SliderValueChange raises the axis flag named by its string argument.
 * On each frame, ModelRotate moves the plane according to which side of 0.5 the value sits on. On
 * release, OnPointUpAction clears all flags, sets the value back to 0.5 and restarts
 * auto-rotation.
 */
using UnityEngine;
using UnityEngine.UI;


public class SliderDragModel : MonoBehaviour
{
    /// <summary>
    /// These flags are raised by SliderValueChange and cleared together on release. ModelRotate
    /// checks them in the order X, Y, Z, position and acts only on the first flag that is true.
    /// </summary>
    bool isRotateX = false;
    bool isRotateY = false;
    bool isRotateZ = false;
    bool isPositionZ = false;
    GameObject sliderBackground;
    GameObject sliderFillArea;

    /// <summary>
    /// Rotate takes Euler angles in degrees, so these rotation speeds are degrees per second.
    /// speedPositionZ is world units per second.
    /// </summary>
    public float speedRotateX = 1;
    public float speedRotateY = 1;
    public float speedRotateZ = 1;
    public float speedPositionZ = 1;

    void Start()
    {
        //缓存拖拽元素对象
        sliderBackground = transform.Find("Background").gameObject;
        // These children are found by exact name and are hidden again on release.
        sliderFillArea = transform.Find("Fill Area").gameObject;
    }
    void Update()
    {
        ModelRotate();
    }
    #region 拖拽模型
    /// <summary>
    /// 操作模型旋转
    /// </summary>
    public void OnPointDownAction(UnityEngine.EventSystems.BaseEventData bd)
    {
        //打开显示背景和滑块
        sliderBackground.SetActive(true);
        sliderFillArea.SetActive(true);

        //关闭自动旋转
        UnitySingleton<MainManager>.Instance.myTarget.GetComponent<ScaleAndRotate>().isRotate = false;
        //隐藏显示跳转AR图片框
        UnitySingleton<ARPage>.Instance.ViewButtonImageFrame();

    }
    /// <summary>
    /// 松开滑块后
    /// </summary>
    public void OnPointUpAction(UnityEngine.EventSystems.BaseEventData bd)
    {
        //关闭显示背景和滑块
        sliderBackground.SetActive(false);
        sliderFillArea.SetActive(false);

        isRotateX = false;
        isRotateY = false;
        isRotateZ = false;
        isPositionZ = false;

        // 0.5 is the neutral point: ModelRotate acts only when the value is strictly above or
        // below it, so the plane stops.
        transform.GetComponent<Slider>().value = 0.5f;//返回0.5

        //开始自动旋转
        UnitySingleton<MainManager>.Instance.myTarget.GetComponent<ScaleAndRotate>().isRotate = true;
    }
    /// <summary>
    /// 滚动滑块后
    /// </summary>
    public void SliderValueChange(string str)
    {
        // Only these four strings have an effect. A flag is never cleared here, so once it is set
        // it stays until release.
        if (str == "rotatex")
        {
            if (!isRotateX)
            {
                isRotateX = true;
            }
        }
        if (str == "rotatey")
        {
            if (!isRotateY)
            {
                isRotateY = true;
            }
        }
        if (str == "rotatez")
        {
            if (!isRotateZ)
            {
                isRotateZ = true;
            }
        }
        if (str == "positionz")
        {
            if (!isPositionZ)
            {
                isPositionZ = true;
            }
        }
    }
    /// <summary>
    /// Only the direction depends on the slider value, not the speed. For example, with isRotateX
    /// set and the value at 0.8 or at 0.51, the plane turns by -speedRotateX × deltaTime about its
    /// own X axis. With speed 1 at 60 fps, that is about -0.017° per frame.
    /// </summary>
    void ModelRotate()
    {
        if (isRotateX)
        {
            if (transform.GetComponent<Slider>().value > 0.5f)//这个判断0.5f条件是防止在0.5f来回的情况下，避免执行代码
            {
                //沿X轴旋转
                UnitySingleton<ARPage>.Instance.anyCuttingPlane.transform.Rotate(new Vector3(-speedRotateX, 0, 0) * Time.deltaTime, Space.Self);
            }
            else if (transform.GetComponent<Slider>().value < 0.5f)
            {
                UnitySingleton<ARPage>.Instance.anyCuttingPlane.transform.Rotate(new Vector3(speedRotateX, 0, 0) * Time.deltaTime, Space.Self);
            }
        }
        else if (isRotateY)
        {
            if (transform.GetComponent<Slider>().value > 0.5f)//这个判断0.5f条件是防止在0.5f来回的情况下，避免执行代码
            {
                //沿Y轴旋转
                UnitySingleton<ARPage>.Instance.anyCuttingPlane.transform.Rotate(new Vector3(0, -speedRotateY, 0) * Time.deltaTime, Space.Self);
            }
            else if (transform.GetComponent<Slider>().value < 0.5f)
            {
                UnitySingleton<ARPage>.Instance.anyCuttingPlane.transform.Rotate(new Vector3(0, speedRotateY, 0) * Time.deltaTime, Space.Self);
            }
        }
        else if (isRotateZ)
        {
            if (transform.GetComponent<Slider>().value > 0.5f)//这个判断0.5f条件是防止在0.5f来回的情况下，避免执行代码
            {
                //沿Z轴旋转
                UnitySingleton<ARPage>.Instance.anyCuttingPlane.transform.Rotate(new Vector3(0, 0, -speedRotateZ) * Time.deltaTime, Space.Self);
            }
            else if (transform.GetComponent<Slider>().value < 0.5f)
            {
                UnitySingleton<ARPage>.Instance.anyCuttingPlane.transform.Rotate(new Vector3(0, 0, speedRotateZ) * Time.deltaTime, Space.Self);
            }
        }
        else if (isPositionZ)
        {
            // The move runs along this slider's forward axis in world space, not along the plane's
            // own axis. A value above 0.5 moves the plane along -forward.
            if (transform.GetComponent<Slider>().value > 0.5f)//这个判断0.5f条件是防止在0.5f来回的情况下，避免执行代码
            {
                //沿z轴移动模型
                UnitySingleton<ARPage>.Instance.anyCuttingPlane.transform.Translate(-transform.forward * speedPositionZ * Time.deltaTime, Space.World);
            }
            else if (transform.GetComponent<Slider>().value < 0.5f)
            {
                UnitySingleton<ARPage>.Instance.anyCuttingPlane.transform.Translate(transform.forward * speedPositionZ * Time.deltaTime, Space.World);
            }
        }
    }
    #endregion

}
