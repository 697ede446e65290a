using UnityEngine;

public class MyAudio : MonoBehaviour
{
    internal static MyAudio manager;

    public AudioSourcePoolerScript audioSourcePooler;
    public AudioSource musicSource;
    public AudioClip clickSound, menuMusic, castProjectile, stopProjectiles, buyItem;
    public AudioClip[] wallHits;

    void Awake()
    {
        manager = this;
    }

    void Start()
    {
        PlayMenuMusic();
    }

    /// <summary>
    /// Plays the clip on a free pooled source. Nothing plays when every source is busy.
    /// </summary>
    internal void PlaySound(AudioClip clip)
    {
        AudioSource source = audioSourcePooler.GetFreeAudioSource();
        if (source != null)
        {
            source.clip = clip;
            source.Play();
        }
    }

    internal void PlayClickSound()
    {
        PlaySound(clickSound);
    }

    internal void PlayRandomWallHit()
    {
        PlaySound(wallHits[Random.Range(0, wallHits.Length)]);
    }

    internal void PlayMenuMusic()
    {
        // The menu music is not restarted when it already plays.
        if (musicSource.clip == menuMusic && musicSource.isPlaying) return;
        musicSource.clip = menuMusic;
        musicSource.loop = true;
        musicSource.Play();
    }
}
