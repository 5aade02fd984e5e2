/// <summary>
/// On use, restores the TIME setting's amount through the time modifier. While equipped, it adds
/// the EXTRA amount as a permanent time buff and updates the clock view. Equip and unequip apply
/// and remove the same amount, and both skip all work when EXTRA is 0.
/// </summary>
public class ToolClock : ToolBase
{
    public override void Use()
    {
        MonoSingleton<AudioManager>.Instance.PlaySoundEffect(SFXType.Alarm_clock);
        Modifier.RESTORE_TIME.Restore(GetConfigValue("TIME"));
    }

    public override void OnEquipped()
    {
       var extra = GetConfigValue("EXTRA");
       if (extra == 0)
       {
           return;
       }
       
       MonoSingleton<ClockView>.Instance.UpdateView(true);
       Modifier.PERMENANT_TIME_BUFF.Restore(extra);
       
    }

    public override void OnUnequipped()
    {
        var extra = GetConfigValue("EXTRA");
        if (extra == 0)
        {
            return;
        }
       
        MonoSingleton<ClockView>.Instance.UpdateView(false);
        Modifier.PERMENANT_TIME_BUFF.Consume(extra);
    }
}
