/*
 * Destroys its GameObject after timeToDestroy seconds and turns off the ParticleEmitter after
 * timeToStopEmit seconds, then removes this component; zero disables either timer.
 */
using UnityEngine;


class SelfDestroy : MonoBehaviour
{
    public float timeToDestroy = 0.0f;
    public float timeToStopEmit = 0.0f;

    private float startTime = 0.0f;
    
    void Start ()
    {
        if (timeToDestroy != 0.0f)
        {
            Destroy(this.gameObject,timeToDestroy);
        }
        if (timeToStopEmit != 0.0f)
        {
            startTime = Time.time;
        }
    }

    void Update()
    {
        if (timeToStopEmit == 0.0f)
        {
            Destroy(this);
        }

        else if (Time.time - startTime > timeToStopEmit)
        {
            if (this.gameObject.GetComponent<ParticleEmitter>())
            {
                this.gameObject.GetComponent<ParticleEmitter>().emit = false;
            }
            // Zeroing makes the next Update remove this component.
            timeToStopEmit = 0.0f;
        }
    }
}
