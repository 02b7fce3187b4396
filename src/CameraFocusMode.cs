/*
 * Keeps the Vuforia camera in continuous autofocus, setting the mode at start and again whenever a
 * first touch begins.
 */
using UnityEngine;

public class CameraFocusMode : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        Vuforia.CameraDevice.Instance.SetFocusMode(Vuforia.CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO);
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.touchCount > 0)
        {
            // Only the Began phase counts, so a held finger re-applies the mode just once.
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                Vuforia.CameraDevice.Instance.SetFocusMode(Vuforia.CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO);
            }
        }
    }
}
