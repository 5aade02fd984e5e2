/// <summary>
/// Music track names numbered from 0, so the default value is None.
/// </summary>
public enum BGMType
{
    None,
    Billing_bgm,
    Escape_bgm,
    Narrative_bgm,
    Profix_main_theme,
    Working_bgm,
    Game_over_bgm
}
