// Stand-in for AVPro Video's VCR demo (a video player panel); it says what it would play (not the real plug-in).
using UnityEngine;

namespace RenderHeads.Media.AVProVideo.Demos
{
    public class VCR : MonoBehaviour
    {
        // The video to play (a URL or path).
        public string _folder;

        bool playing;

        // The panel plays its video while it is shown.
        void OnEnable()
        {
            if (string.IsNullOrEmpty(_folder)) return;
            playing = true;
            Debug.Log("VCR: playing " + _folder);
        }

        void OnDisable()
        {
            playing = false;
        }

        public void OnRewindButton()
        {
            Debug.Log("VCR: rewind " + _folder);
        }

        internal override string Describe()
        {
            if (string.IsNullOrEmpty(_folder)) return "Video(none)";
            return "Video(" + _folder + (playing ? ", playing)" : ")");
        }
    }
}
