/*
 * Displays the broken item being repaired. It spawns the item's prefab under animRoot, passes
 * repaired, damaged and hit effects to that asset, and animates the item arriving from and
 * returning to inPos. SetItemAssetCo must finish before the other calls, because they use the
 * spawned asset and the animations move its model, which replaces the base view's renderer.
 * Visibility here is the active state of animRoot rather than the base renderer's object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;

// 壞掉的物品

public class ItemView : BaseView<ItemView>
{
    /// <summary>
    /// When set, every item loads the placeholder prefab instead of its own image name.
    /// </summary>
    public bool usePlaceHolder;
    public Transform animRoot;
    public Transform inPos;
    public Transform landPos;

    private ItemAsset currentAsset;
    private RefItem currentItem;

    public void Stop()
    {
        animRoot.transform.position = inPos.position;
        ClearItemAsset();
    }

    // 讀取物品模型
    public IEnumerator SetItemAssetCo(RefItem refData)
    {
        // Old children are destroyed before the new prefab spawns, so only one item sits under
        // animRoot.
        ClearItemAsset();
        currentItem = refData;
        var op = Addressables.InstantiateAsync(string.Format("ItemPrefab/{0}.prefab", usePlaceHolder ? "placeholder" : refData.itemImg), animRoot, false, true);
        yield return op;
        currentAsset = op.Result.GetComponent<ItemAsset>();
        // The spawned asset's model becomes viewRenderer, so the base tap handling and the hop
        // tweens act on it.
        viewRenderer = currentAsset.model;
    }

    public void SetItemRepaired()
    {
        currentAsset.SetItemRepaired();
    }

    public void SetItemDamaged()
    {
        currentAsset.SetItemDamaged();
    }

    public void PlayItemHitEffect(bool success)
    {
        EffectManager.PlayEffect(success ? EffectType.Gesture_Mathced : EffectType.Gesture_Not_Matched,
            currentAsset.GetRandomPointOnItem());
    }

    // 物品加入倉庫動畫
    public IEnumerator PlayItemInAnimationCo()
    {
        SetVisible(true);
        animRoot.transform.localScale = Vector3.one * 0.3f;
        animRoot.transform.position = inPos.position;
        // Arrival runs three tweens together. animRoot grows from 0.3 to full scale and travels to
        // landPos over the rise plus fall time. Meanwhile the model hops up by the jump height
        // and, after the rise delay, drops back to local y 0.
        iTween.ScaleTo(animRoot.gameObject, iTween.Hash(new object[]{"x", 1, "y", 1, "z", 1,
            "time", (Config.ITEM_RISE_DURATION + Config.ITEM_FALL_DURATION), "easeType", iTween.EaseType.easeOutQuad}));
        iTween.MoveTo(animRoot.gameObject, iTween.Hash(new object[]{"position", landPos,
            "time", (Config.ITEM_RISE_DURATION + Config.ITEM_FALL_DURATION), "easeType", iTween.EaseType.linear}));
        iTween.MoveTo(viewRenderer.gameObject, iTween.Hash(new object[]{"y", Config.ITEM_JUMP_HEIGHT, "islocal", true,
            "time", Config.ITEM_RISE_DURATION, "easeType", iTween.EaseType.easeOutQuad}));
        iTween.MoveTo(viewRenderer.gameObject, iTween.Hash(new object[]{"y", 0, "islocal", true,
            "time", Config.ITEM_FALL_DURATION, "easeType", iTween.EaseType.easeInQuad,
            "delay", Config.ITEM_RISE_DURATION}));
        // The knock sound plays only after the full rise plus fall time, when the item lands.
        yield return new WaitForSeconds(Config.ITEM_RISE_DURATION + Config.ITEM_FALL_DURATION);
        // 播放掉落音效
        MonoSingleton<AudioManager>.Instance.PlaySoundEffect(SFXType.Knock_1);
    }

    // 物品回到倉庫動畫
    public IEnumerator PlayItemReturnAnimationCo()
    {
        animRoot.transform.position = landPos.position;
        // Return reverses the arrival: the root shrinks back to 0.3 while moving to inPos with the
        // same hop, and is hidden once the time has passed.
        iTween.ScaleTo(animRoot.gameObject, iTween.Hash(new object[]{
            "x", 0.3f, "y", 0.3f, "z", 0.3f,
            "time", (Config.ITEM_RISE_DURATION + Config.ITEM_FALL_DURATION),
            "easeType", iTween.EaseType.easeOutQuad}));
        iTween.MoveTo(animRoot.gameObject, iTween.Hash(new object[]{"position", inPos,
            "time", (Config.ITEM_RISE_DURATION + Config.ITEM_FALL_DURATION),
            "easeType", iTween.EaseType.linear}));
        iTween.MoveTo(viewRenderer.gameObject, iTween.Hash(new object[]{"y", Config.ITEM_JUMP_HEIGHT, "islocal", true,
            "time", Config.ITEM_RISE_DURATION, "easeType", iTween.EaseType.easeOutQuad}));
        iTween.MoveTo(viewRenderer.gameObject, iTween.Hash(new object[]{"y", 0, "islocal", true,
            "time", Config.ITEM_FALL_DURATION, "easeType", iTween.EaseType.easeInQuad,
            "delay", Config.ITEM_RISE_DURATION}));
        yield return new WaitForSeconds(Config.ITEM_RISE_DURATION + Config.ITEM_FALL_DURATION);
        SetVisible(false);
    }

    /// <summary>
    /// Toggles animRoot instead of the renderer's object.
    /// </summary>
    public override void SetVisible(bool visible)
    {
        animRoot.gameObject.SetActive(visible);
    }

    private void ClearItemAsset()
    {
        foreach (Transform child in animRoot)
        {
            Destroy(child.gameObject);
        }
    }
}
