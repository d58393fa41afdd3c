using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player character: moves with the keys chosen for the level, jumps from the ground, rides
/// moving platforms, and stops on death or level completion.
/// </summary>
public class PlayerMovementController : MonoBehaviour
{
    [Header("Movement")]
    [SerializeField] private float _speed = 5f;
    [SerializeField] private float _sneakSpeed = 2f;

    [Header("Jump")]
    [Space(10)]
    [SerializeField] private float _jumpForce = 10f;
    [SerializeField] private float _jumpCutMultiplier = 0.5f;
    [SerializeField] private Vector3 _feetOffset = new Vector3(0f, -0.5f, 0f);

    private Rigidbody2D _rigidbody;
    private InputHandler _inputHandler;
    private readonly List<Collider2D> _grounds = new List<Collider2D>();
    private MovingPlatform _platform;
    private bool _canMove = true;

    private void Awake()
    {
        _rigidbody = GetComponent<Rigidbody2D>();
    }
    private void Start()
    {
        _inputHandler = InputHandler.Instance;

        _inputHandler.JumpTriggered += Jump;
        _inputHandler.JumpCanceled += CutJump;
    }
    private void OnDestroy()
    {
        // The input handler outlives this level, so unsubscribing stops calls reaching a destroyed
        // player.
        _inputHandler.JumpTriggered -= Jump;
        _inputHandler.JumpCanceled -= CutJump;
    }
    private void FixedUpdate()
    {
        float direction = _canMove ? _inputHandler.MoveInput.x : 0f;
        float speed = _inputHandler.IsSneaking ? _sneakSpeed : _speed;
        _rigidbody.linearVelocity = new Vector2(direction * speed, _rigidbody.linearVelocity.y);

        // Facing is the sign of localScale.x, which CameraTargetController reads for its look-ahead.
        if (direction != 0f)
        {
            Vector3 scale = transform.localScale;
            scale.x = Mathf.Abs(scale.x) * Mathf.Sign(direction);
            transform.localScale = scale;
        }

        if (_platform != null) transform.position += (Vector3)_platform.MovementDelta;
    }
    private void Jump()
    {
        if (!_canMove || _grounds.Count == 0) return;

        _rigidbody.linearVelocity = new Vector2(_rigidbody.linearVelocity.x, _jumpForce);
        ParticlesController.Instance.PlayParticle(ParticlesController.ParticleType.Jump, transform.position + _feetOffset);
    }
    private void CutJump()
    {
        // Letting go while still rising cuts the rise, so a held key jumps higher.
        if (!_canMove || _rigidbody.linearVelocity.y <= 0f) return;

        _rigidbody.linearVelocity = new Vector2(_rigidbody.linearVelocity.x, _rigidbody.linearVelocity.y * _jumpCutMultiplier);
    }
    public void JumpadJump(float force)
    {
        _rigidbody.linearVelocity = new Vector2(_rigidbody.linearVelocity.x, force);
    }
    public Transform Die()
    {
        _canMove = false;
        _rigidbody.linearVelocity = Vector2.zero;
        _rigidbody.gravityScale = 0f;

        ParticlesController.Instance.PlayParticle(ParticlesController.ParticleType.Death, transform.position);
        return transform;
    }
    public void LevelCompleted()
    {
        _canMove = false;
    }
    private void OnCollisionEnter2D(Collision2D collision)
    {
        // Only a contact from below is ground; walls and ceilings are not.
        if (collision.GetContact(0).normal.y < 0.5f) return;

        _grounds.Add(collision.collider);
        if (collision.gameObject.TryGetComponent(out MovingPlatform platform)) _platform = platform;
    }
    private void OnCollisionExit2D(Collision2D collision)
    {
        _grounds.Remove(collision.collider);
        if (_platform != null && collision.gameObject == _platform.gameObject) _platform = null;
    }
}
