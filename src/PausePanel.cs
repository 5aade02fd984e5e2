/*
 * Pause menu that stops game time while it is open and offers resume, exit to menu and a sound
 * toggle. Time stops in OnOpened and resumes in OnClosed, so every way of closing the panel,
 * including the exit confirmation, resumes it.
 */
using UnityEngine;
using UnityEngine.UI;

public class PausePanel : UIPanel
{
    public Button closeBtn;
    public Sprite volumeOn;
    public Sprite volumeOff;
    public Image audioImg;

    protected override void OnOpened(params object[] param)
    {
        MonoSingleton<GameManager>.Instance.PauseTime();
        UpdateVolumeSprite();
        UpdateButtons();
    }

    protected override void OnClosed()
    {
        MonoSingleton<GameManager>.Instance.ResumeTime();
        base.OnClosed();
    }

    public override void ProcessClick(string clickName)
    {
        if (clickName == "RESUME")
        {
            UIManager.ClosePanel<PausePanel>();
        }
        else if (clickName == "EXIT")
        {
            // The popup invokes OnExitConfirmed by name on this panel.
            UIManager.OpenPanel<GeneralPopupPanel>(this, LocalizationManager.GetLocalizedText("notification10007"), LocalizationManager.GetLocalizedText("pausePanel10001"), "OnExitConfirmed", "");
        }
        else if (clickName == "AUDIO")
        {
            if (MonoSingleton<AudioManager>.Instance.Volume)
            {
                MonoSingleton<AudioManager>.Instance.Volume = false;
            }
            else
            {
                MonoSingleton<AudioManager>.Instance.Volume = true;
            }

            UpdateVolumeSprite();
        }
    }

    private void UpdateButtons()
    {
        // The close button is hidden when the top state is MenuState.
        if (MonoSingleton<GameManager>.Instance.topState is MenuState)
        {
            closeBtn.gameObject.SetActive(false);
        }
        else
        {
            closeBtn.gameObject.SetActive(true); 
        }
    }

    private void UpdateVolumeSprite()
    {
        if (MonoSingleton<AudioManager>.Instance.Volume)
        {
            audioImg.sprite = volumeOn;
        }
        else
        {
            audioImg.sprite = volumeOff;
        }
    }

    private void OnExitConfirmed()
    {
        // Coroutines on the shared CoroutineHandler are stopped before the switch to MenuState;
        // closing the panel afterwards resumes time through OnClosed.
        CoroutineHandler.instance.StopAllCoroutines();
        MonoSingleton<GameManager>.Instance.SwitchState<MenuState>();
        UIManager.ClosePanel<PausePanel>();
    }
}
