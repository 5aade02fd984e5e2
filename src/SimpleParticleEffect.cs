/*
 * Plays a particle system, then after delay seconds of scaled time stops it and calls back. The
 * wait stalls while timeScale is 0.
 */
using UnityEngine;

public class SimpleParticleEffect : Effect
{
    public ParticleSystem particle;
    public float delay;
    protected System.Action onComplete;

    public override void Play(System.Action onComplete, params object[] param)
    {
        this.onComplete = onComplete;
        particle.Play();
        Invoke("OnComplete", delay);
    }

    private void OnComplete()
    {
        particle.Stop();
        onComplete?.Invoke();
    }
}
