/*
 * Persistent singleton that plays one-shot sound effects through a single AudioSource. It picks a
 * random clip from the list configured for a Sound value. Volume is the product of the sounds and
 * master levels, which are read from PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SoundsController : SingletonBehaviour<SoundsController>
{
    [Serializable]
    private struct SoundTrack
    {
        public Sound Sound;
        public List<AudioClip> Clips;
    }

    [SerializeField]
    private List<SoundTrack> _tracks = new List<SoundTrack>();

    private AudioSource _audioSource;
    private float _soundsVolume;
    private float _masterVolume;

    protected override void Awake()
    {
        base.Awake();

        _audioSource = GetComponent<AudioSource>();
        _soundsVolume = PlayerPrefs.GetFloat("SoundsVolume", 0.5f);
        _masterVolume = PlayerPrefs.GetFloat("MasterVolume", 0.8f);

        _audioSource.volume = _soundsVolume * _masterVolume;
    }

    public void PlaySound(Sound sound, bool randomPitch = true, float minPitch = 0.9f, float maxPitch = 1.1f)
    {
        // The first entry for a Sound that has clips wins; entries with empty clip lists are
        // skipped, so a later entry for the same Sound can still play.
        foreach(SoundTrack track in _tracks)
        {
            if (track.Sound == sound)
            {
                if (track.Clips.Count == 0)
                {
                    continue;
                }

                // Integer Range excludes the maximum, so the index stays within 0..Count-1.
                AudioClip clip = track.Clips[UnityEngine.Random.Range(0, track.Clips.Count)];

                // Pitch is set on the shared source, so it also affects one-shots still playing
                // from earlier calls.
                _audioSource.pitch = randomPitch ? UnityEngine.Random.Range(minPitch, maxPitch) : 1.0f;
                _audioSource.PlayOneShot(clip);
                return;
            }
        }
    }

    public void SetSoundsVolume(float volume)
    {
        _soundsVolume = volume;

        PlayerPrefs.SetFloat("SoundsVolume", volume);

        _audioSource.volume = _soundsVolume * _masterVolume;
    }

    public void SetMasterVolume(float volume)
    {
        _masterVolume = volume;

        // Writes the same MasterVolume key as MusicController, but only this source changes. The
        // music controller keeps its cached master level until its own setter runs.
        PlayerPrefs.SetFloat("MasterVolume", volume);

        _audioSource.volume = _soundsVolume * _masterVolume;
    }
}
