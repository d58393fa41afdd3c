/*
 * Generic base that keeps the first instance of each T alive across scene loads and destroys the
 * GameObject of any later instance during its Awake.
 */
using UnityEngine;

public class SingletonBehaviour<T> : MonoBehaviour where T : Component
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            return _instance;
        }
        set
        {
            // Unity's null check also treats a destroyed instance as null, so a later instance can
            // then take its place.
            if (Instance == null)
            {
                _instance = value;
                DontDestroyOnLoad(_instance.gameObject);
                return;
            }

            Destroy(value.gameObject);
        }
    }

    protected virtual void Awake()
    {
        Instance = this as T;
    }
}
