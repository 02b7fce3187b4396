// Stand-in for the Vuforia AR plug-in's VuforiaBehaviour and CameraDevice (the AR camera; not the real plug-in).
using UnityEngine;

namespace Vuforia
{
    // The AR camera on the main camera: the camera films while it is enabled.
    public class VuforiaBehaviour : MonoBehaviour
    {
        // The torch goes out with the camera.
        void OnDisable()
        {
            CameraDevice.Instance.torch = false;
        }

        internal override string Describe()
        {
            string s = enabled ? "Vuforia(on" : "Vuforia(off";
            if (CameraDevice.Instance.torch) s += ", torch";
            if (CameraDevice.Instance.focus == CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO) s += ", autofocus";
            if (TrackerManager.Instance.objectTracker.running) s += ", tracking";
            return s + ")";
        }

        // The AR camera of the scene: the one on the main camera (or else the first found), or null when it is off.
        internal static VuforiaBehaviour Current
        {
            get
            {
                VuforiaBehaviour[] all = FindObjectsOfType<VuforiaBehaviour>();
                VuforiaBehaviour v = System.Array.Find(all, x => x.tag == "MainCamera") ?? (all.Length > 0 ? all[0] : null);
                return v != null && v.enabled ? v : null;
            }
        }
    }

    public class CameraDevice
    {
        public enum FocusMode
        {
            FOCUS_MODE_NORMAL = 0,
            FOCUS_MODE_CONTINUOUSAUTO = 2
        }

        public static CameraDevice Instance { get; } = new CameraDevice();

        internal bool started;
        internal bool torch;
        internal FocusMode focus = FocusMode.FOCUS_MODE_NORMAL;

        CameraDevice() { }

        // Starts the device camera; a coroutine yielding the result goes on next frame.
        public bool Start()
        {
            started = true;
            return true;
        }

        public bool SetFocusMode(FocusMode mode)
        {
            focus = mode;
            return true;
        }

        public bool SetFlashTorchMode(bool on)
        {
            torch = on;
            return true;
        }
    }
}
