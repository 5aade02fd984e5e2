/// <summary>
/// Restores COUNT durability on each use. While equipped, it adds EXTRA as a permanent durability
/// buff that unequipping consumes again; an EXTRA of 0 makes both equip hooks do nothing. Both
/// values are read once in LoadData.
/// </summary>
public class ToolTape : ToolBase
{
    private int extra;
    private int count;
    
    public override void LoadData(RefTool toolData)
    {
        base.LoadData(toolData);
        extra = GetConfigValue("EXTRA");
        count = GetConfigValue("COUNT");
    }
    
    public override void Use()
    {
        MonoSingleton<AudioManager>.Instance.PlaySoundEffect(SFXType.Peel_tape);
        Modifier.RESTORE_DURABILITY.Restore(count);
    }

    public override void OnEquipped()
    {
        if (extra == 0)
        {
            return;
        }
        
        Modifier.PERMENANT_DURABILITY_BUFF.Restore(extra);
    }

    public override void OnUnequipped()
    {
        if (extra == 0)
        {
            return;
        }
        
        Modifier.PERMENANT_DURABILITY_BUFF.Consume(extra);
    }
}
