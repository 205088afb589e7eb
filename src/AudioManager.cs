/*
 * Plays one-shot sound effects through one AudioSource. Instance looks the manager up in the scene
 * whenever none is cached or the cached one is destroyed.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public static AudioManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<AudioManager>();
            }

            return _instance;
        }
    }

    private static AudioManager _instance;

    public AudioSource AudioSource;

    public void PlaySoundEffect(AudioClip clip, float volume = 1f)
    {
        AudioSource.PlayOneShot(clip, volume);
    }
}
