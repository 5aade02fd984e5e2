/*
 * Holds game-wide modifier values as static fields. Every caller reads and changes the same
 * instances for the life of the app, and nothing here resets them.
 */
using GestureRecognizer;
using UnityEngine;

public static class Modifier
{
    public static Stat REPAIR_INCOME_MODIFIER = new Stat(1f);
    public static Stat REPAIR_LOST_MODIFIER = new Stat(1f);

    public static ConsumableInt RESTORE_DURABILITY = new ConsumableInt(0, 99);
    public static ConsumableInt RESTORE_TIME = new ConsumableInt(0, 99);

    public static ConsumableInt FORCE_REPAIRE_COUNT = new ConsumableInt(0, 1);
    public static ConsumableInt FORCE_DAMAGE_COUNT = new ConsumableInt(0, 1);

    public static ConsumableInt EFFECT_ONE_TYPE_GESTURE = new ConsumableInt(0, 1);
    /// <summary>
    /// Plain ints beside EFFECT_ONE_TYPE_GESTURE. Both start at 0 until other code sets them.
    /// </summary>
    public static int EFFECT_ONE_TYPE_GESTURE_MIN = 0;
    public static int EFFECT_ONE_TYPE_GESTURE_MAX = 0;

    public static ConsumableInt PERMENANT_DURABILITY_BUFF = new ConsumableInt(0, 99);
    public static ConsumableInt PERMENANT_TIME_BUFF = new ConsumableInt(0, 99);

    public static ConsumableInt CHANCE_AUTO_CORRECT = new ConsumableInt(0, 100);
}
