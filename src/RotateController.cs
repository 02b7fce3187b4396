/*
 * Handles input on a registered model while canRotate is true. With canHit, a tap casts a ray from
 * the main camera and calls HitMe on any HitPart it hits. One finger rotates the target, and two
 * fingers pinch-scale it within fixed bounds. RegisterTarget sets the target and UnRegisterTarget
 * clears it; without one, rotation and scaling do nothing. ResetTarget and ResetCamera restore
 * fixed poses.
 */
using UnityEngine;

/// <summary>
/// Pairs a position with Euler angles.
/// </summary>
[System.Serializable]
public class CameraTrans
{
    public Vector3 myPos;
    public Vector3 myEuler;
}

public class RotateControl : UnitySingleton<RotateControl>
{

    public float xSpeed = 5;
    public float ySpeed = 5;
    GameObject myCamera;

    GameObject _rotateTarget;
    float scaleFactor;
    [HideInInspector]
    public bool canRotate;
    [HideInInspector]
    public bool canHit;
    void Awake()
    {
        // The camera found by tag here is the one ResetCamera moves. Rotation stays off until
        // another script sets canRotate.
        myCamera = GameObject.FindGameObjectWithTag("MainCamera");
        canRotate = false;
    }

    public void RegisterTarget(GameObject rotateTarget)
    {
        _rotateTarget = rotateTarget;
    }

    public void UnRegisterTarget()
    {
        _rotateTarget = null;
    }

    void Update()
    {
        if (canRotate)
        {
            if (canHit && Input.GetButtonDown("Fire1"))
            {
                //摄像机发射出一条射线，经过点击的位置   //判断摄像机所有： 透视摄像机 使用 main 正交摄像机 使用 ScreenPointToRay 获取射线
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                //对象用于存储检测线碰撞的物体信息
                RaycastHit hit;
                //在场景中投射一条射线并返回结果
                if (Physics.Raycast(ray, out hit))
                {
                    //获取被击中物体身上的HitPart,如果存在，则执行 if语句中的方法，否则不执行
                    HitPart hitPart = hit.collider.gameObject.GetComponent<HitPart>();
                    if (hitPart)
                    {
                        //被击中物体执行方法
                        hitPart.HitMe();
                    }
                }
            }
            if (Input.touchCount <= 0)
            {
                return;
            }
            else if (Input.touchCount == 1)
            {
                Touch touch = Input.GetTouch(0);
                Vector2 deltaPosition = touch.deltaPosition;
                if (_rotateTarget)
                {
                    // Each pixel of drag turns one degree about a world axis: horizontal drag
                    // about down, vertical drag about right.
                    _rotateTarget.transform.Rotate(Vector3.down * deltaPosition.x, Space.World);
                    _rotateTarget.transform.Rotate(Vector3.right * deltaPosition.y, Space.World);
                }
            }
            else
            {
                Touch oneTouch = Input.GetTouch(0);
                Touch twoTouch = Input.GetTouch(1);

                // When the second finger lands, both touches are stored as the baseline and no
                // scaling happens, so the first distance change is measured against fresh
                // positions.
                if (twoTouch.phase == TouchPhase.Began)
                {
                    oldTouch2 = twoTouch;
                    oldTouch1 = oneTouch;
                    return;
                }
                float oldDistance = Vector2.Distance(oldTouch1.position, oldTouch2.position);
                float newDistance = Vector2.Distance(oneTouch.position, twoTouch.position);

                // Example: fingers moving from 200 to 250 pixels apart give an offset of 50 and a
                // scaleFactor of 0.5, so a scale of 1 becomes 1.5.
                float offset = newDistance - oldDistance;
                scaleFactor = offset / 100f;
                DoScale();
                oldTouch1 = oneTouch;
                oldTouch2 = twoTouch;

            }
        }
    }

    Touch oldTouch1;
    Touch oldTouch2;

    void DoScale()
    {
        if (_rotateTarget)
        {
            Vector3 _localScale = _rotateTarget.transform.localScale;
            Vector3 newLocalScale = new Vector3(_localScale.x + scaleFactor, _localScale.y + scaleFactor, _localScale.z + scaleFactor);
            // A step is dropped, not clamped, if any axis would leave the open range 0.3 to 3.0.
            // At 2.8, adding 0.5 gives 3.3, so the scale stays 2.8.
            if ((newLocalScale.x > 0.3f && newLocalScale.y > 0.3f && newLocalScale.z > 0.3f) && (newLocalScale.x < 3.0f && newLocalScale.y < 3.0f && newLocalScale.z < 3.0f))
            {
                _rotateTarget.transform.localScale = newLocalScale;
            }
        }
    }
    public void ResetTarget()
    {
        if (_rotateTarget)
        {
            // Restores the local origin, zero rotation and unit scale.
            _rotateTarget.transform.localPosition = Vector3.zero;
            _rotateTarget.transform.localEulerAngles = Vector3.zero;
            _rotateTarget.transform.localScale = Vector3.one;
        }
    }
    public void ResetCamera()
    {
        // Puts the camera at a fixed point, 1 up and 10 back, with zero rotation.
        myCamera.transform.position = new Vector3(0, 1f, -10);
        myCamera.transform.eulerAngles = Vector3.zero;
    }

}
