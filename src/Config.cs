/*
 * Fixed game settings: animation times in seconds, the item's hop height in world units, the
 * percent chances of a mirrored gesture, and the id of the first-launch intro cutscene.
 */
public static class Config
{
    public const float DOOR_OPEN_DURATION = 0.5f;
    public const float DOOR_CLOSE_DURATION = 0.5f;

    public const float CUSTOMER_IN_DURATION = 1f;
    public const float CUSTOMER_OUT_DURATION = 1f;

    public const float ITEM_RISE_DURATION = 0.3f;
    public const float ITEM_FALL_DURATION = 0.2f;
    public const float ITEM_JUMP_HEIGHT = 1f;

    public const int CHANCE_SPECIAL_GESTURE_FLIP_X = 10;
    public const int CHANCE_SPECIAL_GESTURE_FLIP_Y = 10;

    /// <summary>
    /// A cutsceneRefId of RefCutscene.csv.
    /// </summary>
    public const string CUTSCENE_GAME_INTRO = "GAME_INTRO";
}
