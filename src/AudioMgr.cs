/*
 * Plays a named clip from the Resources folder sound/ once, adding one AudioSource to this object
 * on first use and reusing it after.
 */
using UnityEngine;

public class AudioMgr : XMonoSingleton<AudioMgr>
{
    protected AudioSource _audioSource;

    public void SoundPlay(string name, float volume)
    {
        if (_audioSource == null)
        {
            _audioSource = gameObject.AddComponent<AudioSource>();
        }
        _audioSource.PlayOneShot(Resources.Load<AudioClip>("sound/" + name), volume);
    }
}
