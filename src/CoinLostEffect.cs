/*
 * Particle effect whose burst size comes from the first parameter, which must be a boxed int. It
 * reports completion after one fixed second of scaled time.
 */
using UnityEngine;

public class CoinLostEffect : Effect
{
    public ParticleSystem particle;
    public System.Action onComplete;

    public override void Play(System.Action onComplete, params object[] param)
    {
        this.onComplete = onComplete;

        int count = (int)param.GetValue(0);
        particle.emission.SetBurst(0, new ParticleSystem.Burst(0, count));

        particle.Play();

        Invoke("OnComplete", 1f);
    }

    private void OnComplete()
    {
        onComplete?.Invoke();
    }
}
