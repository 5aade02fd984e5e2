/*
 * Slides a tool sprite, passed as the first parameter, in a straight line from animRootIn to
 * animRootOut over half a second, ignoring time scale.
 */
using UnityEngine;

public class ToolEffect : Effect
{
    public SpriteRenderer toolRenderer;
    public Transform animRootIn;
    public Transform animRootOut;

    private float duration = 0.5f;

    private System.Action onComplete;

    public override void Play(System.Action onComplete, params object[] param)
    {
        this.onComplete = onComplete;

        toolRenderer.sprite = (Sprite)param.GetValue(0);

        toolRenderer.transform.position = animRootIn.position;
        iTween.MoveTo(toolRenderer.gameObject, iTween.Hash(
            "ignoretimescale", true,
            "position", animRootOut.position,
            "time", duration,
            "easetype", iTween.EaseType.linear
            ));

        // The callback fires one second after the move ends, on scaled time. onComplete must not
        // be null, which EffectManager's callback guarantees.
        Invoke("OnComplete", duration + 1f);
    }

    private void OnComplete()
    {
        onComplete();
    }
}
