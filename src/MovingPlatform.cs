/*
 * Shuttles the platform between two points captured in Awake, pausing for _waitTime at each end.
 * Each physics step's displacement is published as MovementDelta.
 */
using UnityEngine;

public class MovingPlatform : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private Transform _startPoint;
    [SerializeField] private Transform _endPoint;
    [SerializeField] private float _offset;

    [Header("Movement")]
    [SerializeField] private float _speed = 2f;
    [SerializeField] private float _waitTime = 0.5f;
    private bool _movingToEnd = true;

    // Private
    private Vector2 _startPosition;
    private Vector2 _endPosition;
    private Vector2 _targetPosition;
    private float _waitTimer;
    
    public Vector2 MovementDelta { get; private set; }

    private void Awake()
    {
        _startPosition = _startPoint.position;
        _endPosition = _endPoint.position;
        _targetPosition = _endPosition;
        
        // Places the platform _offset units along the start-to-end line: start (0,0), end (4,0)
        // and offset 1 give (1,0). The two points must differ, because the direction is divided by
        // their distance.
        transform.position = _startPosition + (_endPosition - _startPosition) / Vector2.Distance(_startPosition, _endPosition) * _offset;
    }
    private void FixedUpdate()
    {
        // Reset every step, so the delta is zero while the platform waits.
        MovementDelta = Vector2.zero;
        
        if (_waitTimer > 0)
        {
            _waitTimer -= Time.fixedDeltaTime;
            return;
        }

        Vector2 currentPosition = transform.position;
        Vector2 newPosition = Vector2.MoveTowards(currentPosition, _targetPosition, _speed * Time.fixedDeltaTime);

        MovementDelta = newPosition - currentPosition;

        transform.position = newPosition;
        
        // On arrival, starts the wait and then heads back toward the other end.
        if(newPosition == _targetPosition)
        {
            _waitTimer = _waitTime;
            _movingToEnd = !_movingToEnd;
            _targetPosition = _movingToEnd ? _endPosition : _startPosition;
        }
    }
}
