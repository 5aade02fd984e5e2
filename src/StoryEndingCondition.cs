/// <summary>
/// Ending comparison rules NONE, EQUAL and NOT_EQUAL, numbered 0 to 2.
/// </summary>
public enum StoryEndingCondition
{
    NONE,
    EQUAL,
    NOT_EQUAL
}
