/// <summary>
/// Repair states, not bit flags: DAMAGED | REPAIRED is 1, not BOTH's 2.
/// </summary>
public enum RepairState
{
    DAMAGED,
    REPAIRED,
    BOTH
}
