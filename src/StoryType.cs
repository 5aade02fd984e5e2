/// <summary>
/// Story kinds numbered 0 to 2, so NONE is the default value.
/// </summary>
public enum StoryType
{
    NONE,
    MAIN,
    SIDE
}
