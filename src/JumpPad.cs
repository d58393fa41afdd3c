/*
 * On each entry, launches the player with _jumpForce through PlayerMovementController.JumpadJump
 * and plays the Activate animation.
 */
using UnityEngine;

public class JumpPad : MonoBehaviour
{
    [SerializeField] private float _jumpForce = 12f;
    
    private Animator _animator;
    
    private void Awake()
    {
        _animator = GetComponent<Animator>();
    }
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (!other.gameObject.CompareTag("Player")) return;

        // The entering collider's object must carry PlayerMovementController, or GetComponent
        // returns null here.
        other.GetComponent<PlayerMovementController>().JumpadJump(_jumpForce);

        _animator.ResetTrigger("Activate");
        _animator.SetTrigger("Activate");
    }
}
