/// <summary>
/// Story unlock rules numbered 0 to 3, with NONE as the default.
/// </summary>
public enum StoryUnlockCondition
{
    NONE,
    COMPLETE_STORY,
    COMPLETE_ENDING,
    TOTAL_ITEM_REPAIR
}
