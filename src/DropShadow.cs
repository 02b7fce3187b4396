/*
 * Highlights one projection part at a time. Each button is tied by index to a model and a
 * wireframe. A click first restores every part to its initial materials and positions, then gives
 * the chosen pair the replacement material. Start binds the buttons, records each wireframe's
 * starting local position, and then deactivates this GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class DropShadow : MonoBehaviour
{
    [Tooltip("视图投影面Button数组")]
    public Button[] DSLocalBtn;

    [Tooltip("投影模型局部数组")]
    public GameObject[] DSLocalModel;

    [Tooltip("投影面局部线框数组")]
    public GameObject[] DSLocalWireframe;

    [Tooltip("初始的模型、线框材质")]
    public Material dsInitialModelMat;
    public Material dsInitialWireframeMat;

    [Tooltip("替换的材质")]
    public Material dsReplaceMat;

    /// <summary>
    /// Holds the starting local positions, at the same indexes as DSLocalWireframe. The reset
    /// restores from here, so the tiny offset from a click never accumulates.
    /// </summary>
    Vector3[] InitialPos;

    // Start is called before the first frame update
    void Start()
    {
        //视图投影面按钮绑定
        if (DSLocalBtn.Length != 0)
        {
            foreach (Button DSLocalBtnR in DSLocalBtn)
            {
                // The lambda captures the foreach variable, which C# creates fresh for each
                // iteration, so each listener passes its own button.
                DSLocalBtnR.onClick.AddListener(() =>
                {
                    //绑定在按钮的点击事件上
                    DSBtnHotPoint(DSLocalBtnR);
                });
            }
        }

        InitialPos = new Vector3[DSLocalWireframe.Length];
        for (int i = 0; i < DSLocalWireframe.Length; i++)
        {
            InitialPos[i] = DSLocalWireframe[i].transform.localPosition;
        }

        this.gameObject.SetActive(false);
    }

    //视图投影切换方法
    public void DSBtnHotPoint(Button sender)
    {
        //查找按钮下标
        int DSLocalBtnNumR = FindBtnNum(sender);

        //重置模型与线框材质
        DSWireframeModelMatReset();
        DSLocalModel[DSLocalBtnNumR].GetComponent<MeshRenderer>().material = dsReplaceMat;
        DSLocalWireframe[DSLocalBtnNumR].GetComponent<MeshRenderer>().material = dsReplaceMat;

        //根据线框与模型的父对象偏离法线方向偏移
        switch (DSLocalWireframe[DSLocalBtnNumR].transform.parent.name)
        {
            case "MainView":
                // For example, a wireframe under MainView at local z 0.2 moves to 0.20001, and the
                // next click resets it to 0.2 before any new offset. A parent with any other name
                // gets the material but no offset.
                DSLocalWireframe[DSLocalBtnNumR].transform.localPosition = new Vector3(InitialPos[DSLocalBtnNumR].x, InitialPos[DSLocalBtnNumR].y, InitialPos[DSLocalBtnNumR].z + 0.00001f);
                break;
            case "LateralView":
                DSLocalWireframe[DSLocalBtnNumR].transform.localPosition = new Vector3(InitialPos[DSLocalBtnNumR].x + 0.00001f, InitialPos[DSLocalBtnNumR].y, InitialPos[DSLocalBtnNumR].z);
                break;
            case "VerticaView":
                DSLocalWireframe[DSLocalBtnNumR].transform.localPosition = new Vector3(InitialPos[DSLocalBtnNumR].x, InitialPos[DSLocalBtnNumR].y + 0.00001f, InitialPos[DSLocalBtnNumR].z);
                break;
        }

    }

    //重置模型与线框材质
    public void DSWireframeModelMatReset()
    {
        // The loop runs to DSLocalBtn.Length, so DSLocalModel and DSLocalWireframe need at least
        // as many entries as there are buttons.
        for (int i = 0; i < DSLocalBtn.Length; i++)
        {
            DSLocalModel[i].GetComponent<MeshRenderer>().material = dsInitialModelMat;
            DSLocalWireframe[i].GetComponent<MeshRenderer>().material = dsInitialWireframeMat;
            DSLocalWireframe[i].transform.localPosition = InitialPos[i];
        }
    }

    //查找按钮下标
    private int FindBtnNum(Button Btn)
    {
        for (int i = 0; i < DSLocalBtn.Length; i++)
        {
            if (DSLocalBtn[i] == Btn)
            {
                return i;
            }
        }
        Debug.LogError("执行到这里表示找不到按钮,点击的按钮并没有关联到Inspector面板");
        return 68888;
    }
}
