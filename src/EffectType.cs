/// <summary>
/// Visual effect kinds; with no None member, the default value is Score_Perfect.
/// </summary>
public enum EffectType
{
    Score_Perfect,
    Score_Good,
    Score_Broken,
    Item_Broken,
    Gesture_Mathced,
    Gesture_Not_Matched,
    Tool_Effect
}
