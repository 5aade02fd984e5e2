/*
 * Registry and router for UI panels, HUDs and buttons, each registered by its own instance under
 * its runtime type or button type. Open panels are tracked in a list. After every open or close,
 * CheckForTimePause pauses the game while any panel is open and resumes it when none are. Calls
 * for unregistered panels and HUDs log an error instead of throwing, while button calls index the
 * table directly.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class UIManager
{
    /// <summary>
    /// One instance is allowed per type; registering a second instance of the same type throws.
    /// </summary>
    static Dictionary<System.Type, UIPanel> registeredPanels = new Dictionary<System.Type, UIPanel>();
    static Dictionary<System.Type, UIHud> registeredHuds = new Dictionary<System.Type, UIHud>();
    static Dictionary<ButtonType, UIButton> registeredButtons = new Dictionary<ButtonType, UIButton>();
    static List<UIPanel> opendedPanels = new List<UIPanel>();

    public static bool HasPanelOpen()
    {
        return opendedPanels.Count > 0;
    }

    public static void RegisterPanel(UIPanel panel)
    {
        registeredPanels.Add(panel.GetType(), panel);
    }

    public static void DeRegisterPanel(UIPanel panel)
    {
        registeredPanels.Remove(panel.GetType());
    }

    public static void RegisterHud(UIHud hud)
    {
        registeredHuds.Add(hud.GetType(), hud);
    }

    public static void DeRegisterHud(UIHud hud)
    {
        registeredHuds.Remove(hud.GetType());
    }

    public static void RegisterButton(UIButton button)
    {
        registeredButtons.Add(button.type, button);
    }

    public static void DeRegisterButton(UIButton button)
    {
        registeredButtons.Remove(button.type);
    }

    public static void OpenPanel<T>(params object[] param) where T : UIPanel
    {
        // Fails with a log if T is not registered or its panel is already open, so a panel is
        // never listed twice.
        if (registeredPanels.TryGetValue(typeof(T),out UIPanel panel) && !opendedPanels.Contains(panel))
        {

            opendedPanels.Add(panel);

            panel.OpenPanel(param);

            CheckForTimePause();
        }
        else
        {
            Debug.LogError("Opened Panel Failed:" + typeof(T));
        }
    }

    public static void ClosePanel<T>() where T : UIPanel
    {
        // Closes the first open panel whose exact type is T; subclasses of T do not match.
        foreach(UIPanel panel in opendedPanels)
        {
            if(panel.GetType()==typeof(T))
            {
                opendedPanels.Remove(panel);

                panel.ClosePanel();

                CheckForTimePause();

                // Returning right after Remove matters, because continuing the foreach over the
                // modified list would throw.
                return;
            }
        }

        Debug.LogError("Close Panel Failed:" + typeof(T));
    }

    public static void RefreshHud<T>(params object[] param) where T : UIHud
    {
        if (registeredHuds.TryGetValue(typeof(T),out UIHud hud))
        {
            hud.Refresh(param);
        }
        else
        {
            Debug.LogError("Refresh HUD Failed:" + typeof(T));
        }
    }

    public static void ShowHUD<T>() where T : UIHud
    {
        if (registeredHuds.TryGetValue(typeof(T), out UIHud hud))
        {
            hud.Show();
        }
        else
        {
            Debug.LogError("Show HUD Failed:" + typeof(T));
        }
    }

    public static void HideHUD<T>() where T : UIHud
    {

        if (registeredHuds.TryGetValue(typeof(T),out UIHud hud))
        {
            hud.Hide();
        }
        else
        {
            Debug.LogError("Hide HUD Failed:" + typeof(T));
        }
    }

    public static void ActivateButton(ButtonType type)
    {
        // Throws for a button type that was never registered.
        registeredButtons[type].SetActivate(true);
    }

    public static void DeactiveateButton(ButtonType type)
    {
        registeredButtons[type].SetActivate(false);
    }

    public static void ProcessUIButtonClick(ButtonType type)
    {
        switch (type)
        {
            case ButtonType.Shop:
                MonoSingleton<AudioManager>.Instance.PlaySoundEffect(SFXType.Button);

                // The value false is passed through to the ShopPanel's OpenPanel as its only
                // parameter.
                UIManager.OpenPanel<ShopPanel>(false);

                break;
            case ButtonType.Pause:

                MonoSingleton<AudioManager>.Instance.PlaySoundEffect(SFXType.Button);

                UIManager.OpenPanel<PausePanel>();

                break;
        }
    }

    /// <summary>
    /// Runs after each change to the open panels; for example, with two panels open, closing one
    /// leaves the game paused and closing the second resumes it.
    /// </summary>
    public static void CheckForTimePause()
    {
        if(opendedPanels.Count >0)
        {
            GameManager.Instance.PauseGame();
        }
        else
        {
            GameManager.Instance.ResumeGame();
        }
    }
}
