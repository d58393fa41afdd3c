/*
 * When the player enters, raises OnLevelCompleted and plays the level-complete particle and sound
 * at this spot. It then destroys its own GameObject.
 */
using UnityEngine;
using UnityEngine.Events;

public class LevelCompletedTrigger : MonoBehaviour
{
    [HideInInspector] public UnityEvent OnLevelCompleted;

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            OnLevelCompleted?.Invoke();
            ParticlesController.Instance.PlayParticle(ParticlesController.ParticleType.LevelComplete, transform.position);
            SoundsController.Instance.PlaySound(Sound.LevelComplete, true, 0.9f, 1.1f);
            Destroy(gameObject);
        }
    }
}
