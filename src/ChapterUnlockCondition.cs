/// <summary>
/// Chapter unlock rules numbered 0 to 2, with NONE as the default.
/// </summary>
public enum ChapterUnlockCondition
{
    NONE,
    PREMIUM,
    COMPLETE_CHAPTER
}
