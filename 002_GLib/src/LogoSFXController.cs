/*
 * Winds down a particle effect. Close zeroes emission on every child ParticleEmitter, and Update
 * then destroys the object once no child emitter has live particles, so existing particles finish
 * instead of vanishing. SetLifeTime makes Update call Close by itself after that many seconds.
 */
using UnityEngine;

public class LogoSFXController : MonoBehaviour
{
    private float m_fLifeTime;
    private float m_fLifeTimer;
    private bool m_bClose;

	// Update is called once per frame
	void Update ()
    {
        // A life time of zero or less disables the timer. It is reset to zero on expiry, so Close
        // is called only once.
        if (m_fLifeTime > 0f)
        {
            m_fLifeTimer += Time.deltaTime;
            if (m_fLifeTimer > m_fLifeTime)
            {
                m_fLifeTime = 0f;
                Close();
            }
        }

        if (m_bClose == true)
        {
            foreach (Transform tr in transform)
            {
                ParticleEmitter pe = tr.gameObject.GetComponent<ParticleEmitter>();
                if (pe && pe.particleCount > 0)
                    return;
            }

            Destroy(this.gameObject);
        }
	}

    public void Close()
    {
        m_bClose = true;

        foreach (Transform tr in transform)
        {
            ParticleEmitter pe = tr.gameObject.GetComponent<ParticleEmitter>();
            if (pe)
            {
                pe.maxEmission = 0f;
                pe.minEmission = 0f;
            }
        }
    }

    public void SetLifeTime(float life_time)
    {
        m_fLifeTime = life_time;
    }
}
