/*
 * Starts and stops the particle effect played at the end of a level.
 */
using UnityEngine;

public class LevelEndParticleScript : MonoBehaviour
{
    public ParticleSystem particleObject;

    public void PlayParticle()
    {
        // Activates the object first so that an inactive particle object can play; StopParticle
        // leaves it active.
        particleObject.gameObject.SetActive(true);
        particleObject.Play();
    }
    
    public void StopParticle()
    {
        particleObject.Stop();
    }
}
