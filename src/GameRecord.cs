/// <summary>
/// Two record kinds, ITEM_FIXED at 0 and ITEM_DAMAGED at 1.
/// </summary>
public enum GameRecord
{
    ITEM_FIXED,
    ITEM_DAMAGED
}
