/*
 * Plays music on one looping source and sound effects on a pool of sources. The music source is
 * created in Initialize, so PlayBGM and SetVolumeBGM need Initialize to have run first. The effect
 * pool grows whenever every source is busy and never shrinks. The stored volumes are applied to
 * each effect source as it is played, so new and reused sources pick up the current level.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoSingleton<AudioManager>
{
    private AudioSource _bgmSource;
    private List<AudioSource> _sfxSources = new List<AudioSource>();
    private float _volumeBGM = 1f;
    private float _volumeSFX = 1f;

    protected override void Initialize()
    {
        _bgmSource = gameObject.AddComponent<AudioSource>();
        _bgmSource.loop = true;
    }

    public void PlayBGM(string path)
    {
        AudioClip clip = ResourceManager.Instance.Load<AudioClip>(path, true);
        // Asking for the clip that is already playing leaves it running, so requesting a scene's
        // music again does not restart it.
        if (_bgmSource.clip == clip && _bgmSource.isPlaying)
        {
            return;
        }
        _bgmSource.clip = clip;
        _bgmSource.volume = _volumeBGM;
        _bgmSource.Play();
    }

    public void PlaySFX(string path)
    {
        // Reuses the first idle source and only adds a new AudioSource when all of them are
        // playing.
        AudioSource source = _sfxSources.Find(s => !s.isPlaying);
        if (source == null)
        {
            source = gameObject.AddComponent<AudioSource>();
            _sfxSources.Add(source);
        }
        source.clip = ResourceManager.Instance.Load<AudioClip>(path, true);
        source.volume = _volumeSFX;
        source.Play();
    }

    public bool IsPlayingSFX(string path)
    {
        AudioClip clip = ResourceManager.Instance.Load<AudioClip>(path, true);
        // Matches by the loaded clip's reference, so the path has to load the same clip object
        // that PlaySFX was given.
        return _sfxSources.Exists(s => s.isPlaying && s.clip == clip);
    }

    public void StopSFXAll()
    {
        foreach (AudioSource source in _sfxSources)
        {
            source.Stop();
        }
    }

    public void SetVolumeBGM(float volume)
    {
        _volumeBGM = volume;
        _bgmSource.volume = volume;
    }

    public void SetVolumeSFX(float volume)
    {
        _volumeSFX = volume;
        foreach (AudioSource source in _sfxSources)
        {
            source.volume = volume;
        }
    }
}
