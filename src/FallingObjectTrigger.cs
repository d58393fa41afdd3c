/*
 * When the player enters this trigger, moves _object toward _target at a speed that grows by
 * _acceleration each second. It then snaps the object onto the target and destroys the trigger's
 * GameObject. A fall already under way ignores further entries.
 */
using UnityEngine;

public class FallingObjectTrigger : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private Transform _object;
    [SerializeField] private Transform _target;

    [Header("Movement")]
    [SerializeField] private float _acceleration = 20f;
    
    private bool _isFalling;
    private float _velocity;
    
    [HideInInspector] public Transform Object => _object;
    [HideInInspector] public Transform Target => _target;
    
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (_isFalling) return;
        if (!other.gameObject.CompareTag("Player")) return;

        _velocity = 0;
        _isFalling = true;
    }
    private void Update()
    {
        if (!_isFalling) return;

        // With _acceleration at 20, the speed reaches 10 units per second after half a second.
        _velocity += _acceleration * Time.deltaTime;
        
        Vector3 position = _object.position;

        // Within 0.01 units, the object is placed exactly on the target.
        if (Vector3.Distance(position, _target.position) < 0.01f)
        {
            _object.position = _target.position;
            _isFalling = false;
            Destroy(this.gameObject);
        }
        
        Vector3 newPosition = Vector3.MoveTowards(position, _target.position, Time.deltaTime * _velocity);

        _object.position = newPosition;
    }
}
