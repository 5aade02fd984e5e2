/*
 * Base for pooled effects. Play must end by invoking onComplete, which EffectManager uses to
 * return the object to its pool.
 */
using UnityEngine;

public abstract class Effect : MonoBehaviour
{
    public abstract void Play(System.Action onComplete, params object[] param);
}
