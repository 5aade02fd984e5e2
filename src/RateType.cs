/// <summary>
/// None is -1 and D to S run 0 to 4, so the default 0 is D, not None.
/// </summary>
public enum RateType
{
    None = -1,
    D,
    C,
    B,
    A,
    S
}
