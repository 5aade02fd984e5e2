/// <summary>
/// Relationship states numbered 0 to 2, with DEFAULT as the default.
/// </summary>
public enum RelationShip
{
    DEFAULT,
    GOOD,
    BAD
}
