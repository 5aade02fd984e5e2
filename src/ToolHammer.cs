/*
 * On use, rolls against CHANCE: success forces a repair and counts toward the hammer repair
 * achievement, while failure forces damage instead. While equipped, a positive EXTRA adds
 * auto-correct chance and switches the gesture line color to yellow. Unequipping removes the same
 * amount and sets the color back to cyan.
 */
using UnityEngine;

public class ToolHammer : ToolBase
{
    private int chance;
    private int extra;
    
    public override void LoadData(RefTool toolData)
    {
        base.LoadData(toolData);
        chance = GetConfigValue("CHANCE");
        extra = GetConfigValue("EXTRA");
    }
    public override void Use()
    {
        MonoSingleton<AudioManager>.Instance.PlaySoundEffect(SFXType.Hammer);
        if (ClientUtil.ChanceSuccess100(chance))
        {
            Modifier.FORCE_REPAIRE_COUNT.Restore(1);
            AchievementManager.TryUnlockAchievement(RefAchievement.Set.TOTAL_ITEM_REPAIRED_WITH_HAMMER, 1, "");
            // Returning here keeps a success from also forcing damage.
            return;
        }
        
        Modifier.FORCE_DAMAGE_COUNT.Restore(1);
    }

    public override void OnEquipped()
    {
        if (extra <= 0)
        {
            return;
        }

        MonoSingleton<GestureManager>.Instance.detector.ChangeLineColor(Color.yellow);
        Modifier.CHANCE_AUTO_CORRECT.Restore(extra);
    }

    public override void OnUnequipped()
    {
        if (extra <= 0)
        {
            return;
        }
        
        MonoSingleton<GestureManager>.Instance.detector.ChangeLineColor(Color.cyan);
        Modifier.CHANCE_AUTO_CORRECT.Consume(extra);
    }
}
