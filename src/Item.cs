/*
 * Displays an integer's decimal text in the assigned Text component.
 */
using UnityEngine;
using UnityEngine.UI;

public class Item : MonoBehaviour
{
    public Text txt;

    public void Init(System.Int32 data)
    {
        txt.text = data.ToString();
    }
}
