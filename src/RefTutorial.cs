/*
 * Describes one tutorial step: the level and trigger at which it fires, the helper type that
 * presents it with its parameters, and the action to run on completion with its own parameters.
 * Text from the data table is converted to enums and string dictionaries in the constructor. Steps
 * are identified by level, trigger and priority together, and they sort by ascending priority.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class RefTutorial : RawData, IComparable<RefTutorial>
{
    public enum TriggerCondition
    {
        LOAD_OUT_READY,
        BILL_READY,
        GAME_READY,
        PREV_ITEM,
        POST_ITEM,
        IN_DIALOGUE,
        GAME_SUCCESS,
    }

    public enum TutorialHelper
    {
        GESTURE,
        DIALOGUE,
        CLICK,
    }
    
    public enum OnComplete
    {
        NONE,
        REPAIR_ITEM,
        LOAD_GAME_STATE,
        END_GAME_STATE,
        OPEN_SHOP_BTN,
        ACTIVATE_SHOP_BTN,
        BUY_TOOL,
        EQUIP_TOOL,
        CLOSE_PANEL,
        DAMAGE_ITEM,
        USE_TOOL,
        WAIT_FOR_REPAIR,
    }

    public readonly int tutorialLevel;
    public readonly TriggerCondition triggerCondition;
    public readonly TutorialHelper tutorialHelper;
    public readonly Dictionary<string, string> helperParam;
    public readonly OnComplete onComplete;
    public readonly Dictionary<string, string> onCompleteParam;
    public readonly int priority;
    
    /// <summary>
    /// Parameter order differs from field order: priority comes second, and the completion settings
    /// come before the helper settings, so callers must pass arguments in this order.
    /// </summary>
    public RefTutorial(int tutorialLevel, int priority, string triggerCondition, string onComplete, string onCompleteParam, string tutorialHelper, string helperParam)
    {
        this.tutorialLevel = tutorialLevel;
        // Stored parsed, so later code compares enum values instead of raw strings.
        this.triggerCondition = ClientUtil.ParseEnum<TriggerCondition>(triggerCondition);
        this.tutorialHelper = ClientUtil.ParseEnum<TutorialHelper>(tutorialHelper);
        this.helperParam = ClientUtil.StringToStringDictionary(helperParam);
        this.onComplete = ClientUtil.ParseEnum<OnComplete>(onComplete);
        this.onCompleteParam = ClientUtil.StringToStringDictionary(onCompleteParam);
        this.priority = priority;
    }
    
    public override string GetId()
    {
        // Level 2, trigger GAME_READY and priority 1 give "2_GAME_READY_1", since enums format by
        // name; two steps with the same three values share an id.
        return $"{tutorialLevel}_{triggerCondition}_{priority}";
    }
    
    public int CompareTo(RefTutorial other)
    {
        // Ascending priority; the <= branch is reached only for differing values, so it behaves as
        // a strict less-than.
        if (other.priority == priority)
        {
            return 0;
        }

        if (priority <= other.priority)
        {
            return -1;
        }

        return 1;
    }
}
