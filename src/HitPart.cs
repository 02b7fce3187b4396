using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 此脚本挂载在部件模板上，用于获取部件碰撞
/// </summary>
[RequireComponent(typeof(Collider))]
public class HitPart : MonoBehaviour
{
    //碰撞到的父级
    private ObbetiaARTarget rootTarget;

    //部件模型
    public GameObject myPrefab;

    // Start is called before the first frame update
    void Start()
    {
        //获取父级目标脚本
        rootTarget = GetComponentInParent<ObbetiaARTarget>();

        //为了编辑器调试时无父物体
        if (rootTarget == null)
        {
            // A target is added to the root so that rootTarget is never null after Start.
            rootTarget = transform.root.gameObject.AddComponent<ObbetiaARTarget>();
        }
    }
    /// <summary>
    /// 供触碰调用
    /// </summary>
    public void HitMe()
    {
    }
}
