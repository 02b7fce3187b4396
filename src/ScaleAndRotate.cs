/*
 * Reads Unity touches each frame and edits this object's transform directly; isRotate gates both
 * the one-finger turn and the two-finger pinch, and scale is always measured against the value
 * Awake stored.
 */
using UnityEngine;

/// <summary>
/// 挂在书籍模型根节点上：isRotate 时单指拖动旋转模型，双指捏合缩放模型（开始大小的 minScale 到 maxScale 倍），
/// ModelReset 恢复开始时的旋转和缩放
/// </summary>
public class ScaleAndRotate : MonoBehaviour
{
    public bool isRotate = true;
    public float rotateSpeed = 0.5f;
    public float minScale = 0.5f;
    public float maxScale = 2f;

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
            // Turns about the world Y axis: a 10-pixel drag to the right at speed 0.5 rotates the
            // model by -5 degrees.
            transform.Rotate(Vector3.down * Input.GetTouch(0).deltaPosition.x * rotateSpeed, Space.World);
        }
        else if (isRotate && Input.touchCount == 2)
        {
            //两指距离之比即缩放之比
            Touch one = Input.GetTouch(0);
            Touch two = Input.GetTouch(1);
            float oldDistance = Vector2.Distance(one.position - one.deltaPosition, two.position - two.deltaPosition);
            float newDistance = Vector2.Distance(one.position, two.position);
            if (oldDistance > 0)
            {
                // The scale factor so far times the distance ratio: at 1.5, fingers moving from
                // 200 to 220 pixels apart give 1.65 before the clamp; only x is read, and the
                // whole start vector is scaled.
                float ratio = transform.localScale.x / startScale.x * newDistance / oldDistance;
                transform.localScale = startScale * Mathf.Clamp(ratio, minScale, maxScale);
            }
        }
    }

    public void ModelReset()
    {
        transform.localRotation = startRotation;
        transform.localScale = startScale;
    }
}
