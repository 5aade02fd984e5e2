/*
 * A float stat: its base value plus every modifier added and not yet removed. A tool adds its
 * modifier when equipped and removes the same amount when unequipped.
 */
using System.Collections.Generic;

public class Stat
{
    private float baseValue;
    private List<float> modifiers = new List<float>();

    public Stat(float baseValue)
    {
        this.baseValue = baseValue;
    }

    public float value
    {
        get
        {
            float result = baseValue;
            foreach (float modifier in modifiers)
            {
                result += modifier;
            }
            return result;
        }
    }

    public void AddModifier(float modifier)
    {
        modifiers.Add(modifier);
    }

    public void RemoveModifier(float modifier)
    {
        modifiers.Remove(modifier);
    }
}
