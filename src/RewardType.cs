/// <summary>
/// Reward kinds numbered 0 to 2, with NONE as the default value.
/// </summary>
public enum RewardType
{
    NONE,
    COIN,
    TOOL
}
