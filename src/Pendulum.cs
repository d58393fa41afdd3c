using UnityEngine;

public class Pendulum : MonoBehaviour
{
    [Header("Movement")]
    [SerializeField] private float _maxAngle = 25f;
    [SerializeField] private float _period = 2f;
    [SerializeField] private float _curvature = 5f;
    [SerializeField] private float _offset;

    private bool _direction;
    private float _timer;

    [HideInInspector] public float MaxAngle => _maxAngle;

    private void Start()
    {
        // Wraps the offset into -1 to 1 so the timer starts inside its range, e.g. an offset of
        // 1.5 gives -0.5; the sign of % in C# follows the dividend, so offsets below -1 fall
        // outside this range.
        _timer = (_offset + 1) % 2 - 1;
    }
    private void Update()
    {
        // One half swing takes 2 * _period seconds, because the timer falls from 1 to -1.
        _timer -= Time.deltaTime / _period;

        transform.rotation = Quaternion.Euler(0, 0, PendulumFunc(_timer) * _maxAngle * (_direction ? 1 : -1));

        if (_timer <= -1)
        {
            _timer = 1;
            _direction = !_direction;
        }
    }
    /// <summary>
    /// tanh scaled by tanh(curvature) maps -1..1 onto -1..1, so larger _curvature gives a flatter
    /// middle with sharper turns at the ends.
    /// </summary>
    private float PendulumFunc(float t)
    {
        return Tanh(t * _curvature) / Tanh(_curvature);
    }
    private float Tanh(float x)
    {
        // This is tanh(x) = 2 / (1 + e^(-2x)) - 1; a large negative x sends Exp towards infinity
        // and the result towards -1, without a NaN.
        return 2 / (1 + Mathf.Exp(-2 * x)) - 1;
    }
}
