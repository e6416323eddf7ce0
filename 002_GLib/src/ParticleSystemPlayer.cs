/*
 * Keeps child particle systems moving while Time.timeScale is 0 by stepping them manually with
 * unscaled delta time each frame, and removes itself in Awake when there are none.
 */
using UnityEngine;

public class ParticleSystemPlayer : MonoBehaviour
{
    private ParticleSystem[] particleSystems;

    private void Awake()
    {
        particleSystems = GetComponentsInChildren<ParticleSystem>();

        if (particleSystems == null || particleSystems.Length == 0)
        {
            Destroy(this);
        }
    }

    private void Update()
    {
        if (Time.timeScale == 0)
        {
            int count = particleSystems.Length;
            for (int i = 0; i < count; ++i)
            {
                particleSystems[i].Simulate(Time.unscaledDeltaTime, false, false);
            }
        }
    }
}
