/*
 * Persistent background music player that loops over its track list for as long as it has tracks.
 * Each track is chosen at random, never the same one twice in a row, then faded in, held, and
 * faded out. Volume is the product of the music and master levels, which are read from and written
 * to PlayerPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class MusicController : SingletonBehaviour<MusicController>
{
    [SerializeField] private List<AudioClip> _tracks = new List<AudioClip>();
    [SerializeField] private float _fadeDuration = 1f;

    private AudioSource _audioSource;
    /// <summary>
    /// Holds -1 until the first track is picked.
    /// </summary>
    private int _currentTrack = -1;
    private float _musicVolume;
    private float _masterVolume;

    protected override void Awake()
    {
        base.Awake();

        _audioSource = GetComponent<AudioSource>();
        _musicVolume= PlayerPrefs.GetFloat("MusicVolume", 0.5f);
        _masterVolume = PlayerPrefs.GetFloat("MasterVolume", 0.8f);
        StartCoroutine(PlayTracks());
    }

    private IEnumerator PlayTracks()
    {
        while (_tracks.Count > 0)
        {
            _currentTrack = GetNextTrack();

            _audioSource.clip = _tracks[_currentTrack];
            _audioSource.volume = 0f;
            _audioSource.Play();

            yield return FadeVolume(0f, _musicVolume * _masterVolume);

            // Example: with a 120 s clip and a 1 s fade, this wait lasts 119 s after the fade-in
            // ends.
            yield return new WaitForSeconds(_audioSource.clip.length - _fadeDuration);

            yield return FadeVolume(_musicVolume * _masterVolume, 0f);
        }
    }

    private int GetNextTrack()
    {
        if (_tracks.Count == 1)
        {
            return 0;
        }

        // Picks from Count-1 slots and shifts any index at or above the current one up by one,
        // which skips the current track. Example: 4 tracks with current 2, Range(0,3) gives 0, 1
        // or 2, and 2 becomes 3.
        int trackIndex = Random.Range(0, _tracks.Count - 1);
        if (trackIndex >= _currentTrack)
        {
            trackIndex++;
        }

        return trackIndex;
    }

    private IEnumerator FadeVolume(float start, float target)
    {
        float timer = 0f;

        while (timer < _fadeDuration)
        {
            timer += Time.deltaTime;
            // Clamping keeps the last step from overshooting when deltaTime runs past the end; the
            // assignment after the loop then sets the exact target.
            float progress = Mathf.Clamp01(timer / _fadeDuration);
            _audioSource.volume = Mathf.Lerp(start, target, progress);
            yield return null;
        }
        _audioSource.volume = target;
    }

    public void SetMusicVolume(float volume)
    {
        _musicVolume = volume;

        PlayerPrefs.SetFloat("MusicVolume", volume);

        // Takes effect at once; a fade in progress overwrites it on its next frame.
        _audioSource.volume = _musicVolume * _masterVolume;
    }

    public void SetMasterVolume(float volume)
    {
        _masterVolume = volume;

        PlayerPrefs.SetFloat("MasterVolume", volume);

        _audioSource.volume = _musicVolume * _masterVolume;
    }
}
