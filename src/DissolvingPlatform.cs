/*
 * Starts the Dissolve animation the first time the player touches the platform. DisableCollider
 * and EnableCollider switch collision off and on again, and EnableCollider also re-arms the
 * platform.
 */
using UnityEngine;

public class DissolvingPlatform : MonoBehaviour
{
    private Animator _animator;
    private Collider2D _collider;
    private bool _active = true;

    private void Awake()
    {
        _animator = GetComponent<Animator>();
        _collider = GetComponent<Collider2D>();
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // _active stays false until EnableCollider runs, so repeated contacts start no new
        // dissolve.
        if (!_active) return;
        if (!collision.gameObject.CompareTag("Player")) return;

        _active = false;
        _animator.SetTrigger("Dissolve");
    }
    
    public void DisableCollider()
    {
        _collider.enabled = false;
    }
    
    public void EnableCollider()
    {
        _collider.enabled = true;
        _animator.ResetTrigger("Dissolve");
        _active = true;
    }
}
