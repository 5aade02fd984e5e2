/*
 * The level itself: on entry it makes the level's item pool and starts LevelCo, which opens the
 * door, plays the working music and starts the clock, then serves customer after customer. Each
 * customer brings one item whose gestures the player draws from the action bar; a miss costs one
 * durability. All gestures done with durability left repair the item, and durability 0 damages
 * it; either way the price is settled in coins and recorded for ResultState, the bill, the
 * collection, the newspaper and the relationships. Tools are usable only while an item is in work
 * and act on it through Modifier. The clock runs down in Tick, so it stops whenever GameManager
 * is paused (an open panel or a tutorial); when it runs out, EndLevelCo closes the shop and
 * switches to ResultState.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameState : AState
{
    private RefChapter currentChapter;
    private RefLevel currentLevel;
    /// <summary>
    /// Filled only for tutorial chapters, as in ResultState.
    /// </summary>
    private List<RefTutorial> currentTutorials;

    /// <summary>
    /// Seconds left on the clock, out of totalTime; the clock runs only while isPlaying.
    /// </summary>
    private float timeLeft;
    private int totalTime;
    private bool isPlaying;
    private Coroutine levelCo;

    private RefItem currentItem;
    private List<GestureData> currentGestures;
    private int currentGestureIndex;
    private int currentDurability;
    private bool hasFailed;
    /// <summary>
    /// True from the item's arrival until it is repaired or damaged: only then do gestures and
    /// tools act on it.
    /// </summary>
    private bool itemInWork;

    public override void Enter(AState from, params object[] param)
    {
        int levelIndex = MonoSingleton<PlayerData>.Instance.GetCurrentLevelIndex();
        currentChapter = MonoSingleton<GameData>.Instance.GetRefChapterById(MonoSingleton<PlayerData>.Instance.GetCurrentChapterRefId());
        currentLevel = MonoSingleton<GameData>.Instance.GetRefLevelByIndexAndSet(levelIndex, currentChapter.levelSet);
        if (currentChapter.isTutorial)
        {
            currentTutorials = TutorialManager.GetTutorialListByLevel(levelIndex);
        }

        ItemManager.MakeItemPool(currentChapter, levelIndex);

        itemInWork = false;
        isPlaying = false;
        totalTime = currentLevel.levelDuration + Modifier.PERMENANT_TIME_BUFF.Value;
        timeLeft = totalTime;

        // Removed in Exit, so a second level does not handle each gesture twice.
        MonoSingleton<EventManager>.Instance.onReceivedGestureEvent += HandleGestureReceived;

        levelCo = CoroutineHandler.StartStaticCoroutine(LevelCo());
    }

    public override void Exit(AState to)
    {
        MonoSingleton<EventManager>.Instance.onReceivedGestureEvent -= HandleGestureReceived;

        // Also reached from the pause menu's EXIT, while the level still runs.
        isPlaying = false;
        itemInWork = false;
        CoroutineHandler.instance.StopCoroutine(levelCo);
        MonoSingleton<EventManager>.Instance.EndReceiveEvent();
        MonoSingleton<GestureManager>.Instance.ClearActiveGesture();
        ToolManager.DisableToolUsage();
    }

    public override void Tick()
    {
        if (!isPlaying)
        {
            return;
        }

        // The clock tool's time is added once and consumed.
        if (Modifier.RESTORE_TIME.Value > 0)
        {
            timeLeft += Modifier.RESTORE_TIME.Value;
            Modifier.RESTORE_TIME.Consume(Modifier.RESTORE_TIME.Value);
        }

        ApplyTools();

        timeLeft = Mathf.Max(timeLeft - Time.deltaTime, 0f);
        MonoSingleton<ClockView>.Instance.SetPercentage(timeLeft, totalTime);

        if (timeLeft <= 0f)
        {
            isPlaying = false;
            CoroutineHandler.StartStaticCoroutine(EndLevelCo());
        }
    }

    #region LEVEL
    private IEnumerator LevelCo()
    {
        yield return MonoSingleton<DoorView>.Instance.DoorOpenCo();

        MonoSingleton<AudioManager>.Instance.SwitchBackgroundMusic(BGMType.Working_bgm);
        MonoSingleton<ClockView>.Instance.SetPercentage(timeLeft, totalTime);
        isPlaying = true;
        // GameState is on top by now, so the coin HUD shows the level goal.
        UIManager.RefreshHud<CoinHud>(false);

        yield return PlayTutorialsCo(RefTutorial.TriggerCondition.GAME_READY);

        // Ends only when EndLevelCo or Exit stops it.
        while (true)
        {
            // A story item left in the level comes before any other item.
            yield return ServeItemCo(ItemManager.TryGetNewItem(true));
        }
    }

    private IEnumerator ServeItemCo(RefItem item)
    {
        currentItem = item;
        RefCustomer customer = MonoSingleton<GameData>.Instance.GetRefCustomerById(item.customerId);

        yield return PlayTutorialsCo(RefTutorial.TriggerCondition.PREV_ITEM);

        // The customer comes in and speaks; the open dialogue pauses the clock.
        yield return MonoSingleton<CustomerView>.Instance.SetCustomerCo(customer);
        MonoSingleton<AudioManager>.Instance.SwitchBackgroundMusic(customer.customerBgm);
        yield return MonoSingleton<CustomerView>.Instance.PlayCustomerInAnimationCo();

        bool closed = false;
        UIManager.OpenPanel<DialoguePanel>((System.Action)(() => closed = true), customer.GetId(), null, UnlockManager.GetRelationshipStateByItem(item.GetId()));
        while (!closed) yield return null;

        // The item arrives with its durability, price and gestures.
        yield return MonoSingleton<ItemView>.Instance.SetItemAssetCo(item);
        yield return MonoSingleton<ItemView>.Instance.PlayItemInAnimationCo();

        currentDurability = item.itemDurability + Modifier.PERMENANT_DURABILITY_BUFF.Value;
        hasFailed = false;
        UIManager.ShowHUD<ItemStatusHUD>();
        UIManager.RefreshHud<ItemStatusHUD>(currentDurability, item);

        currentGestures = MonoSingleton<GestureManager>.Instance.ParseGestureListFromItem(item, currentLevel);
        currentGestureIndex = 0;
        yield return MonoSingleton<ActionBarView>.Instance.SetActionDisplayCo(currentGestures);

        MonoSingleton<GestureManager>.Instance.SetActiveGesture(currentGestures[0]);
        MonoSingleton<EventManager>.Instance.StartReceiveEvent();
        ToolManager.EnableToolUsage();
        itemInWork = true;

        yield return PlayTutorialsCo(RefTutorial.TriggerCondition.POST_ITEM);

        while (itemInWork) yield return null;

        // FinishItem has settled it and shown the result; the item returns and the customer leaves.
        yield return MonoSingleton<ActionBarView>.Instance.ClearActionDisplayWithAnimCo();
        UIManager.HideHUD<ItemStatusHUD>();
        yield return MonoSingleton<ItemView>.Instance.PlayItemReturnAnimationCo();
        yield return MonoSingleton<CustomerView>.Instance.PlayCustomerLeaveAnimationCo();
    }

    private IEnumerator EndLevelCo()
    {
        CoroutineHandler.instance.StopCoroutine(levelCo);
        itemInWork = false;
        MonoSingleton<EventManager>.Instance.EndReceiveEvent();
        MonoSingleton<GestureManager>.Instance.ClearActiveGesture();
        ToolManager.DisableToolUsage();

        // An item still in work is left unsettled; the shop closes around it.
        MonoSingleton<ActionBarView>.Instance.ClearActionDisplay();
        UIManager.HideHUD<ItemStatusHUD>();
        MonoSingleton<ItemView>.Instance.Stop();
        MonoSingleton<ItemView>.Instance.SetVisible(false);
        MonoSingleton<CustomerView>.Instance.Stop();

        yield return MonoSingleton<DoorView>.Instance.PlayDoorCloseAnimationCo();

        MonoSingleton<GameManager>.Instance.SwitchState<ResultState>();
    }
    #endregion

    #region ITEM
    private void HandleGestureReceived(RefGesture gesture)
    {
        if (!itemInWork)
        {
            return;
        }

        // A miss may be turned into a success by the hammer's auto-correct chance.
        bool success = gesture.RefKey == currentGestures[currentGestureIndex].refGesture.RefKey
            || ClientUtil.ChanceSuccess100(Modifier.CHANCE_AUTO_CORRECT.Value);

        AchievementManager.TryUnlockAchievement(RefAchievement.Set.TOTAL_GESTURE_COUNT, 1, "");
        MonoSingleton<ActionBarView>.Instance.CompleteAction(success);
        MonoSingleton<ItemView>.Instance.PlayItemHitEffect(success);
        MonoSingleton<AudioManager>.Instance.PlaySoundEffect(success ? SFXType.Gesture_success : SFXType.Gesture_failed);

        if (!success)
        {
            hasFailed = true;
            ChangeDurability(-1);
            if (currentDurability <= 0)
            {
                FinishItem(false);
                return;
            }
        }

        currentGestureIndex++;
        if (currentGestureIndex >= currentGestures.Count)
        {
            FinishItem(true);
        }
        else
        {
            SetActiveGesture();
        }
    }

    /// <summary>
    /// Lets the tools' modifiers act on the item in work, each consumed as it acts.
    /// </summary>
    private void ApplyTools()
    {
        if (!itemInWork)
        {
            return;
        }

        if (Modifier.RESTORE_DURABILITY.Value > 0)
        {
            ChangeDurability(Modifier.RESTORE_DURABILITY.Value);
            Modifier.RESTORE_DURABILITY.Consume(Modifier.RESTORE_DURABILITY.Value);
        }

        if (Modifier.EFFECT_ONE_TYPE_GESTURE.Value > 0)
        {
            Modifier.EFFECT_ONE_TYPE_GESTURE.Consume(1);
            // Every remaining gesture becomes the same one, of a difficulty from MIN up to MAX
            // (ToolDice stores MAX + 1, Range's exclusive end).
            RefGesture oneGesture = MonoSingleton<GestureManager>.Instance.GetRandomGestureByDifficulty(
                Random.Range(Modifier.EFFECT_ONE_TYPE_GESTURE_MIN, Modifier.EFFECT_ONE_TYPE_GESTURE_MAX));
            for (int i = currentGestureIndex; i < currentGestures.Count; i++)
            {
                currentGestures[i] = new GestureData(oneGesture, SpecialGesture.NONE);
                MonoSingleton<ActionBarView>.Instance.UpdateDisplayAt(i, currentGestures[i]);
            }
            SetActiveGesture();
        }

        if (Modifier.FORCE_REPAIRE_COUNT.Value > 0)
        {
            Modifier.FORCE_REPAIRE_COUNT.Consume(1);
            FinishItem(true);
        }
        else if (Modifier.FORCE_DAMAGE_COUNT.Value > 0)
        {
            Modifier.FORCE_DAMAGE_COUNT.Consume(1);
            ChangeDurability(-currentDurability);
            FinishItem(false);
        }
    }

    private void SetActiveGesture()
    {
        // SetActiveGesture adds to the active patterns, so the previous one is cleared first.
        MonoSingleton<GestureManager>.Instance.ClearActiveGesture();
        MonoSingleton<GestureManager>.Instance.SetActiveGesture(currentGestures[currentGestureIndex]);
    }

    private void ChangeDurability(int amount)
    {
        currentDurability = Mathf.Max(currentDurability + amount, 0);
        UIManager.RefreshHud<ItemStatusHUD>(currentDurability, currentItem);
    }

    /// <summary>
    /// Settles the item and shows its result: a repair pays its price times the income modifier
    /// (and the customer's goodMult when GOOD), damage costs its price times the loss modifier (and
    /// badMult when BAD), even below zero coins. The relationship is read before this result is
    /// counted, as the item status HUD showed it.
    /// </summary>
    private void FinishItem(bool repaired)
    {
        itemInWork = false;
        MonoSingleton<EventManager>.Instance.EndReceiveEvent();
        MonoSingleton<GestureManager>.Instance.ClearActiveGesture();
        ToolManager.DisableToolUsage();

        PlayerData playerData = MonoSingleton<PlayerData>.Instance;
        string itemId = currentItem.GetId();
        RefCustomer customer = MonoSingleton<GameData>.Instance.GetRefCustomerById(currentItem.customerId);
        RelationShip relationship = UnlockManager.GetRelationshipStateByItem(itemId);
        bool perfect = repaired && !hasFailed;
        int price;

        if (repaired)
        {
            float income = Modifier.REPAIR_INCOME_MODIFIER.value * (relationship == RelationShip.GOOD ? customer.goodMult : 1f);
            price = Mathf.RoundToInt(currentItem.itemPrice * income);
            playerData.AddCurrentCoinAmount(price);
            playerData.AddItemRepairedCountRecord(itemId);
            playerData.AddCurrentGameRecord(GameRecord.ITEM_FIXED, 1);
            AchievementManager.TryUnlockAchievement(RefAchievement.Set.TOTAL_ITEM_REPAIRED_COUNT, 1, "");
            if (perfect)
            {
                AchievementManager.TryUnlockAchievement(RefAchievement.Set.TOTAL_ITEM_REPAIRED_PERFECT_COUNT, 1, "");
            }
        }
        else
        {
            float lost = Modifier.REPAIR_LOST_MODIFIER.value * (relationship == RelationShip.BAD ? customer.badMult : 1f);
            price = Mathf.RoundToInt(currentItem.itemPrice * lost);
            playerData.TrySpendCurrentCoin(price, true, false);
            playerData.AddItemDamagedCountRecord(itemId);
            playerData.AddCurrentGameRecord(GameRecord.ITEM_DAMAGED, 1);
        }

        playerData.AddCurrentItemRecord(currentLevel.levelIndex, itemId, repaired, perfect, price);
        Debug.Log("item " + itemId + (repaired ? " repaired" : " damaged") + (perfect ? " perfect" : "") + " price " + price);

        // The result shows at once, whoever settled the item (strokes, a tool or a tutorial step).
        Vector3 effectPos = MonoSingleton<ItemView>.Instance.landPos.position;
        if (repaired)
        {
            MonoSingleton<ItemView>.Instance.SetItemRepaired();
            EffectManager.PlayEffect(perfect ? EffectType.Score_Perfect : EffectType.Score_Good, effectPos);
            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(perfect ? SFXType.Object_perfect : SFXType.Object_fixed);
        }
        else
        {
            MonoSingleton<ItemView>.Instance.SetItemDamaged();
            EffectManager.PlayEffect(EffectType.Score_Broken, effectPos);
            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(SFXType.Object_break);
        }
        UIManager.RefreshHud<CoinHud>(true);
    }
    #endregion

    #region TUTORIAL
    /// <summary>
    /// Plays the level's tutorials of one trigger in order, each followed by its onComplete.
    /// </summary>
    private IEnumerator PlayTutorialsCo(RefTutorial.TriggerCondition trigger)
    {
        if (!currentChapter.isTutorial)
        {
            yield break;
        }

        foreach (var aRefData in currentTutorials)
        {
            if (aRefData.triggerCondition != trigger)
            {
                continue;
            }
            yield return TutorialManager.PlayTutorialCo(aRefData);

            switch (aRefData.onComplete)
            {
                case RefTutorial.OnComplete.USE_TOOL:
                    ToolManager.TryUseTool(aRefData.onCompleteParam["TOOL"]);
                    ApplyTools();
                    break;
                case RefTutorial.OnComplete.REPAIR_ITEM:
                    if (itemInWork)
                    {
                        FinishItem(true);
                    }
                    break;
                case RefTutorial.OnComplete.DAMAGE_ITEM:
                    if (itemInWork)
                    {
                        ChangeDurability(-currentDurability);
                        FinishItem(false);
                    }
                    break;
                case RefTutorial.OnComplete.WAIT_FOR_REPAIR:
                    // The player finishes the item by drawing its gestures.
                    while (itemInWork) yield return null;
                    break;
                case RefTutorial.OnComplete.END_GAME_STATE:
                    // The clock runs out on the next Tick, which ends the level.
                    timeLeft = 0f;
                    break;
            }
        }
    }
    #endregion
}
