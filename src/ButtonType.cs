/// <summary>
/// Screen button kinds: None is 0, then Shop 1 and Pause 2.
/// </summary>
public enum ButtonType
{
    None,
    Shop,
    Pause
}
