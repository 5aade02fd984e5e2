/*
 * Pops the score object from zero to full size over 1.2 seconds with an overshooting ease while
 * particles play. It ignores time scale, so it still runs while Time.timeScale is 0. When it
 * finishes, it stops the particles, hides the object again and calls back.
 */
using UnityEngine;

public class ScoreEffect : Effect
{
    public ParticleSystem scoreParticle;
    public GameObject scoreObj;

    private System.Action onComplete;

    public override void Play(System.Action onComplete, params object[] param)
    {
        this.onComplete = onComplete;

        scoreObj.transform.localScale = Vector3.zero;

        iTween.ScaleTo(scoreObj, iTween.Hash("scale", Vector3.one, "islocal", true, "time", 1.2f, "easetype", iTween.EaseType.easeOutBack, "ignoretimescale", true, "oncompletetarget", gameObject, "oncomplete", "HandleEffectComplete"));

        scoreParticle.Play();
    }

    private void HandleEffectComplete()
    {
        scoreParticle.Stop();
        scoreObj.transform.localScale = Vector3.zero;
        onComplete?.Invoke();
    }

}
