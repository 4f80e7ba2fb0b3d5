/*
 * Clip library for the scene that forwards all playback to the persistent MusicHandler; Awake
 * publishes the newest instance as instance. Music always plays at full clip volume and loops,
 * with an optional fade-in.
 */
using UnityEngine;

public class MusicHolder : MonoBehaviour
{
    public static MusicHolder instance;

    public AudioClip mainMenuTheme;
    public AudioClip finalBattleTheme;
    public AudioClip battleStart;
    public AudioClip[] soundtracks;
    public AudioClip buttonConfirm;
    public AudioClip buttonCancel;

    void Awake()
    {
        instance = this;
    }

    public void PlayButtonConfirm()
    {
        MusicHandler.currentHandler.PlayAudio(buttonConfirm);
    }

    public void PlayButtonCancel()
    {
        MusicHandler.currentHandler.PlayAudio(buttonCancel);
    }

    public void PlayRandomSoundtrack(float fadeIn = 0f)
    {
        // The integer Random.Range excludes the upper bound, so any soundtrack index can be
        // picked.
        PlayMusic(soundtracks[Random.Range(0, soundtracks.Length)], fadeIn);
    }

    public void PlayMusic(AudioClip clip, float fade)
    {
        MusicHandler.currentHandler.PlayMusic(clip, 1f, true);
        if (fade > 0f)
        {
            // The coroutine runs on the handler, so the fade carries on across scene loads even if
            // this holder is destroyed. StartCoroutine runs FadeIn at once up to its first yield,
            // so the volume PlayMusic just set drops to zero in the same frame.
            MusicHandler.currentHandler.StartCoroutine(MusicHandler.FadeIn(MusicHandler.currentHandler.musicSource, fade));
        }
    }
}
