/*
 * Counts down once a second, starting one second after Start and showing 9 first; at zero, after
 * ten ticks, it activates webview and cancels all invokes on this component.
 */
using UnityEngine;
using UnityEngine.UI;

public class TopSceneManager : MonoBehaviour
{
    public GameObject webview;
    public Text countDownText;
    int countDown = 10;

    // Use this for initialization
    void Start()
    {
        InvokeRepeating("Show", 1, 1);
    }

    void Show()
    {
        countDown--;

        countDownText.text = "Show web view in " + countDown + "s";

        if (countDown == 0)
        {
            webview.SetActive(true);

            CancelInvoke();
        }
    }
}
