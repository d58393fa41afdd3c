/*
 * Exposes a public method that deactivates this component's own GameObject.
 */
using UnityEngine;

public class HideObject : MonoBehaviour
{
    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
