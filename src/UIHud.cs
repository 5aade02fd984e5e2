/*
 * Base for HUD elements: on Awake each one registers with UIManager and then runs the HudAwake
 * hook, and it deregisters when destroyed. Subclasses override Refresh, Show and Hide, which do
 * nothing here.
 */
using UnityEngine;

public abstract class UIHud : MonoBehaviour
{
    private void Awake()
    {
        UIManager.RegisterHud(this);
        this.HudAwake();
    }

    public virtual void HudAwake()
    {
        
    }
    private void OnDestroy()
    {
        UIManager.DeRegisterHud(this);
    }

    public virtual void Refresh(params object[] param)
    {}
    /// <summary>
    /// AnimationWhenRefresh
    /// </summary>
    public virtual void Hide()
    {
    }
    /// <summary>
    /// AnimationWhenRefresh
    /// </summary>
    public virtual void Show()
    {
        
    }
}
