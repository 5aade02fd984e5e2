/*
 * Loads every prefab labelled "Effect" into a Pooler keyed by the EffectType parsed from its name.
 * PlayEffect takes an instance at a position and passes a callback that frees it back to that
 * pool, so an Effect that never calls back is never reused. A type that was not loaded throws
 * KeyNotFoundException.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

public static class EffectManager
{
    static Dictionary<EffectType, Pooler> effects = new Dictionary<EffectType, Pooler>();

    public static IEnumerator InitCo()
    {
        effects.Clear();

        var op = Addressables.LoadAssetsAsync<GameObject>("Effect", (effect) => {
            effects.Add(ClientUtil.ParseEnum<EffectType>(effect.name), new Pooler(effect, 1));
        });
        yield return op;
    }

    public static void PlayEffect(EffectType type, Vector3 position, params object[] param)
    {
        var pooler = effects[type];
        var go = pooler.Get(position);
        go.GetComponent<Effect>().Play(() => {
            pooler.Free(go);
        }, param);
    }
}
