/*
 * Shakes the camera by setting the Cinemachine noise amplitude gain. The gain starts at the
 * requested amplitude and falls linearly to zero over the requested duration. Awake publishes the
 * component as a static Instance, and Update eases the gain every frame.
 */
using Unity.Cinemachine;
using UnityEngine;

[RequireComponent(typeof(CinemachineBasicMultiChannelPerlin))]
public class CameraShakeController : MonoBehaviour
{
    public static CameraShakeController Instance { get; private set; }

    private CinemachineBasicMultiChannelPerlin _noise;
    private float _shakeTime;
    private float _shakeDuration;
    private float _shakeAmplitude;

    private void Awake()
    {
        Instance = this;

        _noise = GetComponent<CinemachineBasicMultiChannelPerlin>();
        _noise.AmplitudeGain = 0f;
    }

    private void Update()
    {
        if (_shakeTime <= 0f)
        {
            _noise.AmplitudeGain = 0f;
            return;
        }

        _shakeTime -= Time.deltaTime;

        // Example: amplitude 2 and duration 0.5; after 0.25 s the remaining time is 0.25, progress
        // is 0.5 and the gain is 1.
        float progress = 1f - (_shakeTime / _shakeDuration);

        float amplitude = _shakeAmplitude * (1f - progress);
        _noise.AmplitudeGain = amplitude;
    }

    public void Shake(float amplitude, float duration)
    {
        _shakeAmplitude = amplitude;
        _shakeDuration = duration;
        _shakeTime = duration;
        // Reseeding gives each new shake a different noise pattern.
        _noise.ReSeed();
    }

    public void Stop()
    {
        _shakeTime = 0f;
        _noise.AmplitudeGain = 0f;
    }
}
