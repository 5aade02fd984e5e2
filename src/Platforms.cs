/// <summary>
/// Target platforms numbered 0 to 4, so WINDOWS is the default value.
/// </summary>
public enum Platforms
{
    WINDOWS,
    PS4,
    IOS,
    SWITCH,
    ANDROID
}
