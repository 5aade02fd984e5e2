/*
 * An int amount kept between 0 and a maximum: Restore adds to it and Consume takes from it.
 */
using UnityEngine;

public class ConsumableInt
{
    private int max;

    public int Value { get; private set; }

    public ConsumableInt(int value, int max)
    {
        this.max = max;
        Value = Mathf.Clamp(value, 0, max);
    }

    public void Restore(int amount)
    {
        Value = Mathf.Min(Value + amount, max);
    }

    public void Consume(int amount)
    {
        Value = Mathf.Max(Value - amount, 0);
    }
}
