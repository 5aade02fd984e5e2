/// <summary>
/// On use, grants one charge of the one-type gesture effect and sets its bounds from MIN and MAX;
/// equipping has no effect.
/// </summary>
public class ToolDice : ToolBase
{
    private int min;
    private int max;
    
    public override void LoadData(RefTool toolData)
    {
        base.LoadData(toolData);
        min = GetConfigValue("MIN");
        // Stored one above MAX: MIN 1 and MAX 6 store 1 and 7.
        max = GetConfigValue("MAX") + 1;
    }
    public override void Use()
    {
        MonoSingleton<AudioManager>.Instance.PlaySoundEffect(SFXType.Lens_sound);
        Modifier.EFFECT_ONE_TYPE_GESTURE.Restore(1);
        Modifier.EFFECT_ONE_TYPE_GESTURE_MIN = min;
        Modifier.EFFECT_ONE_TYPE_GESTURE_MAX = max;
    }

    public override void OnEquipped()
    {
        
    }

    public override void OnUnequipped()
    {
       
    }
}
