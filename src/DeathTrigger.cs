/*
 * Raises OnDeath whenever a collider tagged Player enters this trigger; listeners are added from
 * code.
 */
using UnityEngine;
using UnityEngine.Events;

public class DeathTrigger : MonoBehaviour
{
    [HideInInspector] public UnityEvent OnDeath;

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            OnDeath?.Invoke();
        }
    }
}
