using UnityEngine;

/// <summary>
/// Plays sound effects and the looping engine sound, with clips loaded by name from Resources.
/// Effects follow the player's sound choice through NGUITools.soundVolume; the engine sound gets
/// GameManager.soundVolume from its callers.
/// </summary>
public class SoundManager : Singleton<SoundManager>
{
    private AudioSource musicSource;

    void Start()
    {
        musicSource = gameObject.AddComponent<AudioSource>();
        musicSource.loop = true;
    }

    /// <summary>
    /// Plays the clip once where target stands.
    /// </summary>
    public void PlaySound(string soundName, GameObject target)
    {
        AudioSource.PlayClipAtPoint((AudioClip)Resources.Load(soundName), target.transform.position, NGUITools.soundVolume);
    }

    public void PlayMusic(string musicName, float volume)
    {
        musicSource.clip = (AudioClip)Resources.Load(musicName);
        musicSource.volume = volume;
        musicSource.Play();
    }

    public void StopMusic()
    {
        musicSource.Stop();
    }

    public bool GetMusicState()
    {
        return musicSource.isPlaying;
    }

    public void UpdateMusicPitch(float pitch)
    {
        musicSource.pitch = pitch;
    }

    /// <summary>
    /// Stops the looping engine sound, which plays on the music source.
    /// </summary>
    public void StopLoopedSound()
    {
        StopMusic();
    }
}
