/*
 * Central audio player that is kept across scene loads. It has one music source and a pool of
 * sound-effect sources, and the session settings mute and scale them. The first instance becomes
 * currentHandler and later ones destroy themselves, so the static RefreshMusicSounds and FadeIn
 * read that one instance. PlayMusic stores the volume asked for, so RefreshMusicSounds can combine
 * it with the music volume setting whenever the settings change. Sound effects take the pool's
 * sources in turn.
 */
using UnityEngine;
using System.Collections;

public class MusicHandler : MonoBehaviour
{
    public static MusicHandler currentHandler;

    public AudioSource musicSource;
    public AudioSource[] soundSources;

    // The volume PlayMusic asked for, before the music volume setting
    private float musicClipVolume = 1f;
    private int nextSoundSource = 0;

    void Awake()
    {
        // A handler that survived from an earlier scene wins; a duplicate from a newly loaded
        // scene removes its whole GameObject and never registers.
        if (currentHandler != null && currentHandler != this)
        {
            Destroy(gameObject);
            return;
        }
        currentHandler = this;
        DontDestroyOnLoad(gameObject);
        RefreshMusicSounds();
    }

    public static void RefreshMusicSounds()
    {
        // It is static, so settings changes can be applied without a handler reference; before any
        // handler has woken, it does nothing.
        if (currentHandler == null)
        {
            return;
        }
        Settings settings = Session.getInstance().settings;
        currentHandler.musicSource.mute = !settings.musicOn;
        // Music volume is the clip volume times the setting: PlayMusic with volume 0.5 and
        // musicVolume 0.8 gives 0.4.
        currentHandler.musicSource.volume = currentHandler.MusicVolume();
        for (int i = 0; i < currentHandler.soundSources.Length; i++)
        {
            // Only the mute is set on the sound sources; their volume is set on each play in
            // PlayAudio.
            currentHandler.soundSources[i].mute = !settings.soundOn;
        }
    }

    float MusicVolume()
    {
        return musicClipVolume * Session.getInstance().settings.musicVolume;
    }

    public void PlayMusic(AudioClip clip, float volume, bool loop)
    {
        musicClipVolume = volume;
        musicSource.Stop();
        musicSource.clip = clip;
        musicSource.loop = loop;
        RefreshMusicSounds();
        musicSource.Play();
    }

    // overlap: false leaves the clip alone while it is still playing
    public void PlayAudio(AudioClip clip, float minPitch = 1f, float maxPitch = 1f, float volume = 1f, bool overlap = true, bool loop = false)
    {
        Settings settings = Session.getInstance().settings;
        // With sound off, nothing starts at all, rather than playing muted.
        if (clip == null || !settings.soundOn)
        {
            return;
        }
        if (!overlap)
        {
            for (int i = 0; i < soundSources.Length; i++)
            {
                if (soundSources[i].isPlaying && soundSources[i].clip == clip)
                {
                    return;
                }
            }
        }
        AudioSource source = soundSources[nextSoundSource];
        // Round robin over the pool: with 4 sources the index runs 0, 1, 2, 3, 0, so the fifth
        // sound stops the first if it is still playing.
        nextSoundSource = (nextSoundSource + 1) % soundSources.Length;
        source.Stop();
        source.clip = clip;
        source.pitch = Random.Range(minPitch, maxPitch);
        source.volume = volume * settings.soundVolume;
        source.loop = loop;
        // The source is unmuted here because soundOn is true at this point, and the source may
        // still carry a mute set by an earlier RefreshMusicSounds.
        source.mute = false;
        source.Play();
    }

    public void PlayRandomizedAudio(AudioClip[] clips, float minPitch, float maxPitch, float volume)
    {
        if (clips.Length > 0)
        {
            // The integer Random.Range excludes its upper bound, so every index from 0 to Length-1
            // can be chosen; an empty array plays nothing.
            PlayAudio(clips[Random.Range(0, clips.Length)], minPitch, maxPitch, volume);
        }
    }

    /// <summary>
    /// Fades linearly from the current volume to zero, but does not stop the source. Lerp clamps at
    /// t/seconds = 1, so the final assignment matters only when seconds is 0 or less and the loop
    /// never runs.
    /// </summary>
    public static IEnumerator FadeOut(AudioSource source, float seconds, bool unscaledTime = false)
    {
        float startVolume = source.volume;
        float t = 0;
        while (t < seconds)
        {
            t += unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
            source.volume = Mathf.Lerp(startVolume, 0f, t / seconds);
            yield return null;
        }
        source.volume = 0f;
    }

    public static IEnumerator FadeIn(AudioSource source, float seconds, bool unscaledTime = false)
    {
        // The target is the music volume (clip volume times setting) for the handler's music
        // source, and the plain sound volume setting for any other source. Any per-sound volume
        // that PlayAudio set is not kept.
        float targetVolume = source == currentHandler.musicSource ? currentHandler.MusicVolume() : Session.getInstance().settings.soundVolume;
        source.volume = 0f;
        if (!source.isPlaying)
        {
            source.Play();
        }
        float t = 0;
        while (t < seconds)
        {
            t += unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
            source.volume = Mathf.Lerp(0f, targetVolume, t / seconds);
            yield return null;
        }
        source.volume = targetVolume;
    }
}
