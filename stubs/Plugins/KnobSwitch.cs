// Stand-in for the Mogoson handle package's KnobSwitch: a knob the user turns by dragging (not the real package).
using UnityEngine;

namespace Mogoson.Handle
{
    public class KnobSwitch : MonoBehaviour
    {
        // Degrees the knob turns per pixel a finger moves sideways (right turns it clockwise seen from above).
        const float DegreesPerPixel = 1f;

        public static KnobSwitch instance;

        public bool isEnable = true;

        Quaternion startRotation;

        void Awake()
        {
            instance = this;
            startRotation = transform.localRotation;
        }

        // While enabled, a one-finger drag turns the knob about its local Y axis.
        void Update()
        {
            if (!isEnable || Input.touchCount != 1) return;
            Touch t = Input.GetTouch(0);
            if (t.phase != TouchPhase.Moved || t.deltaPosition.x == 0) return;
            transform.Rotate(new Vector3(0, t.deltaPosition.x * DegreesPerPixel, 0), Space.Self);
        }

        // Turns the knob back to where it started; a destroyed knob (a stale caller) is left alone.
        public void SpinButtonReset()
        {
            if (!this) return;
            transform.localRotation = startRotation;
        }

        internal override string Describe()
        {
            float a = transform.localEulerAngles.y;
            int deg = Mathf.RoundToInt(a) % 360;
            if (deg < 0) deg += 360;
            return "Knob(" + deg + "°" + (isEnable ? ")" : ", locked)");
        }
    }
}
