/// <summary>
/// Passive tool that scales repair income and repair loss while equipped; Use does nothing.
/// </summary>
public class ToolContract : ToolBase
{
    private float incomeMult;
    private float lostMult;
    
    public override void LoadData(RefTool toolData)
    {
        base.LoadData(toolData);
        // Config holds percentages: REPAIR 150 becomes 1.5, and a missing key gives 0.
        incomeMult = GetConfigValue("REPAIR") / 100f;
        lostMult = GetConfigValue("DAMAGE") / 100f;
    }

    public override void Use()
    {
        
    }

    public override void OnEquipped()
    {
        Modifier.REPAIR_INCOME_MODIFIER.AddModifier(incomeMult);
        Modifier.REPAIR_LOST_MODIFIER.AddModifier(lostMult);
    }

    public override void OnUnequipped()
    {
        // Removes the same values added on equip, so equip and unequip calls must stay paired.
        Modifier.REPAIR_INCOME_MODIFIER.RemoveModifier(incomeMult);
        Modifier.REPAIR_LOST_MODIFIER.RemoveModifier(lostMult);
    }
}
