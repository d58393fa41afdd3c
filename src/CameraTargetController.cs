/*
 * Each physics step, eases a detached camera target toward a point on the player's facing side,
 * 2.5 units ahead above the speed threshold and 1.3 units otherwise.
 */
using UnityEngine;

public class CameraTargetController : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private Transform _player;
    [SerializeField] private Transform _target;

    [Header("Movement")]
    [SerializeField] private float _movementThreshold = 0.1f;

    private Rigidbody2D _playerRigidbody;

    private void Awake()
    {
        _playerRigidbody = _player.GetComponent<Rigidbody2D>();
    }
    private void Start()
    {
        // Unparented so that the player's transform no longer carries the target along.
        _target.parent = null;
    }
    private void FixedUpdate()
    {
        UpdateTarget();
    }
    private void UpdateTarget()
    {
        bool movingFast = Mathf.Abs(_playerRigidbody.linearVelocity.x) > _movementThreshold;
        bool right = _player.localScale.x > 0;

        float lookAhead = movingFast
            ? (right ? 2.5f : -2.5f)
            : (right ? 1.3f : -1.3f);
        Vector3 target = _player.position + Vector3.right * lookAhead;

        float dist = Vector2.Distance(_target.position, target);
        // The step grows with the gap: a distance of 3 over a 0.02 s step moves 10 × 0.02 × 4 =
        // 0.8 units.
        _target.position = Vector2.MoveTowards(_target.position, target, 10f * Time.deltaTime * (dist + 1));
    }
}
