using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holder for a tip's text element.
/// </summary>
public class Tip : MonoBehaviour
{
    public Text infoText;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
