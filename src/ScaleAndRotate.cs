using UnityEngine;

/// <summary>
/// 挂在书籍模型根节点上：isRotate 时单指拖动旋转模型，ModelReset 恢复开始时的旋转和缩放
/// </summary>
public class ScaleAndRotate : MonoBehaviour
{
    public bool isRotate = true;
    public float rotateSpeed = 0.5f;

    Quaternion startRotation;
    Vector3 startScale;

    void Awake()
    {
        startRotation = transform.localRotation;
        startScale = transform.localScale;
    }

    void Update()
    {
        if (isRotate && Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Moved)
        {
            transform.Rotate(Vector3.down * Input.GetTouch(0).deltaPosition.x * rotateSpeed, Space.World);
        }
    }

    public void ModelReset()
    {
        transform.localRotation = startRotation;
        transform.localScale = startScale;
    }
}
