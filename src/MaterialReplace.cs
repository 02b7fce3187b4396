/*
 * Holds inspector-set mesh renderers with parallel arrays of initial and replacement materials.
 */
using UnityEngine;

public class MaterialReplace : MonoBehaviour
{
    public MeshRenderer[] modelMR;
    public Material[] initialMat;
    public Material[] replaceMat;
}
