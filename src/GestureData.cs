/*
 * One gesture the player must draw for an item: its data row and whether it is mirrored.
 */
public class GestureData
{
    public RefGesture refGesture;
    public SpecialGesture special;

    public GestureData(RefGesture refGesture, SpecialGesture special)
    {
        this.refGesture = refGesture;
        this.special = special;
    }
}
