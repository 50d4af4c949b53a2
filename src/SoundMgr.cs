/*
 * Plays effects and stops music through two Inspector-set AudioSources, reached through the
 * instance that Awake records; before any SoundMgr has woken, both static calls do nothing.
 */
using UnityEngine;

/// <summary>
/// Background music and sound effects; the clips are Resources/Sounds/<name>.
/// </summary>
public class SoundMgr : MonoBehaviour
{
    private static SoundMgr mInstance = null;

    public AudioSource m_MusicSource;
    public AudioSource m_SfxSource;

    void Awake()
    {
        mInstance = this;
    }

    public static void PlaySoundEffect(string name, float volume = 1f)
    {
        if (mInstance == null)
        {
            return;
        }
        // The clip is loaded on every call, and PlayOneShot lets effects overlap without touching
        // the music source.
        mInstance.m_SfxSource.PlayOneShot(Resources.Load<AudioClip>("Sounds/" + name), volume);
    }

    public static void StopMusic()
    {
        if (mInstance == null)
        {
            return;
        }
        mInstance.m_MusicSource.Stop();
    }
}
