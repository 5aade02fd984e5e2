/// <summary>
/// Mirror gestures; FLIPXY's value 3 equals FLIPX | FLIPY, but the enum has no Flags attribute.
/// </summary>
public enum SpecialGesture
{
    NONE,
    FLIPX,
    FLIPY,
    FLIPXY
}
