/*
 * Every frame, pushes the ARPage cutting plane's world position and normal into every material of
 * this renderer as _PlaneNormal and _PlanePosition. The normal is the plane's local -Z axis in
 * world space.
 */
using UnityEngine;

public class PlaneCuttingController : MonoBehaviour
{
    private Material mat;
    public Vector3 normal;
    public Vector3 position;
    public Renderer rend;

    void Start()
    {
        rend = GetComponent<Renderer>();
        normal = UnitySingleton<ARPage>.Instance.anyCuttingPlane.transform.TransformVector(new Vector3(0f, 0, -1f));
        position = UnitySingleton<ARPage>.Instance.anyCuttingPlane.transform.position;
        UpdateShaderProperties();
        UpdateShaderProperties();
    }
    void Update()
    {
        UpdateShaderProperties();
    }
    private void UpdateShaderProperties()
    {
        normal = UnitySingleton<ARPage>.Instance.anyCuttingPlane.transform.TransformVector(new Vector3(0f, 0f, -1f));
        position = UnitySingleton<ARPage>.Instance.anyCuttingPlane.transform.position;

        // Reading rend.materials gives per-renderer material instances, so other objects sharing
        // the material are not changed.
        foreach (var mat in rend.materials)
        {
            mat.SetVector("_PlaneNormal", normal);
            mat.SetVector("_PlanePosition", position); //World position
        }
    }
}
