using UnityEngine;

public class VoiceManager : UnitySingleton<VoiceManager>
{
    [HideInInspector]
    public AudioSource audioSource;    //组件
    // Use this for initialization
    void Awake()
    {
        // Made in Awake, so calls from other scripts' Awake or Start already find the AudioSource.
        audioSource = this.gameObject.AddComponent<AudioSource>();
    }

    //播放声音的
    public void PlayVoice(AudioClip myClip)
    {
        // Stops the current sound even for a null clip. PlayAudio instead leaves current playback
        // running when the clip is null.
        audioSource.Stop();
        if (myClip)
        {
            audioSource.clip = myClip;
            audioSource.Play();

        }

    }

    public void PauseVoice()
    {
        audioSource.Pause();
    }
    public void PauseStopVoice()
    {
        audioSource.Stop();
    }
    public void PlayAudio(AudioClip myClip)
    {
        if (myClip)
        {
            audioSource.clip = myClip;
            audioSource.Play();

        }

    }
}
