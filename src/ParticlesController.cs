/*
 * Persistent singleton that spawns particle-effect prefabs by type at a world position with no
 * rotation. Each overload scans the serialized list and instantiates the first entry whose type
 * matches. When no entry matches, nothing is spawned. Spawned instances are not kept or destroyed
 * by this class.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParticlesController : SingletonBehaviour<ParticlesController>
{
    public enum ParticleType
    {
        Step,
        Jump,
        Land,
        Teleport,
        Death,
        LevelComplete
    }

    [System.Serializable]
    private struct ParticlePrefab
    {
        public ParticleType Type;
        public GameObject Prefab;
    }

    [SerializeField]
    private List<ParticlePrefab> _particlePrefabs = new List<ParticlePrefab>();

    public void PlayParticle(ParticleType type, Vector3 position, Vector3 additionalScale)
    {
        foreach (ParticlePrefab particlePrefab in _particlePrefabs)
        {
            if(particlePrefab.Type == type)
            {
                // The scale is assigned rather than multiplied, so it replaces the prefab's own
                // local scale.
                Instantiate(particlePrefab.Prefab, position, Quaternion.identity).transform.localScale = additionalScale;
                return;
            }
        }
    }

    public void PlayParticle(ParticleType type, Vector3 position)
    {
        foreach (ParticlePrefab particlePrefab in _particlePrefabs)
        {
            if(particlePrefab.Type == type)
            {
                Instantiate(particlePrefab.Prefab, position, Quaternion.identity);
                return;
            }
        }
    }

    public void PlayParticle(ParticleType type, Vector3 position, Color color)
    {
        foreach (ParticlePrefab particlePrefab in _particlePrefabs)
        {
            if (particlePrefab.Type == type)
            {
                // The prefab root must carry a ParticleSystem. The MainModule is a handle to the
                // live system, so setting startColor on this local copy changes the spawned
                // effect.
                ParticleSystem.MainModule mainModule = Instantiate(particlePrefab.Prefab, position, Quaternion.identity).GetComponent<ParticleSystem>().main;
                mainModule.startColor = color;
                return;
            }
        }
    }
}
