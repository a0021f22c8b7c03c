/*
 * Lets other code play a confetti particle system through a static instance set in Awake.
 */
using UnityEngine;

public class ConfetiController : MonoBehaviour
{
    public static ConfetiController instance;
    public ParticleSystem confeti;

    void Awake()
    {
        instance = this;
    }

    public void Play()
    {
        confeti.Play();
    }
}
