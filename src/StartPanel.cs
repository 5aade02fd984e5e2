/*
 * Start menu that begins a new game, continues a saved one, shows credits, and plays an intro on
 * first launch. On opening it switches the music, enables Continue only when PlayerData holds a
 * current chapter, and checks a PlayerPrefs flag for the intro. New Game asks for confirmation
 * through the general popup only when a save exists, then clears progress and switches to
 * MenuState. Continue reapplies equipped tools and switches to LoadoutState.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class StartPanel : UIPanel
{
    public GameObject abtPage;
    public Button continueBtn;

    private bool hasExistingGame;

    protected override void OnOpened(params object[] param)
    {
        MonoSingleton<AudioManager>.Instance.SwitchBackgroundMusic(BGMType.Profix_main_theme);

        CheckForExistingGame();
        CheckForFirstTime();
    }

    public override void ProcessClick(string clickName)
    {
        if (clickName == "OPEN_ABT")
        {
            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(SFXType.Button);

            // Both callback names are empty, so the credits appear in an OK-only popup.
            UIManager.OpenPanel<GeneralPopupPanel>(this, "我们的团队",
                "<color=green>程序&策划:</color> 小明 \n"+
                "<color=green>美术&UX:</color> 小红 \n"+
                "<color=green>音乐&剧本:</color> 小刚", "", "");
        }
        else if (clickName == "CLOSE_ABT")
        {
            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(SFXType.Button);

            abtPage.SetActive(false);
        }
        else if (clickName == "NEW")
        {
            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(SFXType.Button);

            if (hasExistingGame)
            {
                // The popup invokes OnNewGameConfirm by name on this panel, so that method must
                // keep its name.
                UIManager.OpenPanel<GeneralPopupPanel>(this, LocalizationManager.GetLocalizedText("notification10007"),
                    LocalizationManager.GetLocalizedText("startPanel10003"), "OnNewGameConfirm", "");
            }
            else
            {
                OnNewGameConfirm();
            }
        }
        else if (clickName == "CONTINUE")
        {
            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(SFXType.Button);

            OnContinueConfirm();
        }
    }

    private void OnNewGameConfirm()
    {
        UnlockManager.ClearCurrentData();
        MonoSingleton<GameManager>.Instance.SwitchState<MenuState>();
        UIManager.ClosePanel<StartPanel>();
    }

    private void OnContinueConfirm()
    {
        MonoSingleton<JournalBookView>.Instance.SetVisible(false);
        MonoSingleton<CollectionView>.Instance.SetVisible(false);
        MonoSingleton<ForumView>.Instance.SetVisible(false);

        foreach (string refId in MonoSingleton<PlayerData>.Instance.GetEquippedToolList())
        {
            // Each equipped tool's OnEquipped runs again, so a continued game repeats what
            // equipping those tools does.
            ToolManager.GetToolBaseById(refId).OnEquipped();
        }

        MonoSingleton<GameManager>.Instance.SwitchState<LoadoutState>();
        UIManager.ClosePanel<StartPanel>();
    }

    private void CheckForExistingGame()
    {
        // A save counts as existing whenever a current chapter id is stored; Continue is then
        // enabled with a white _Color0 on its material, and otherwise disabled and dimmed.
        if (!string.IsNullOrEmpty(MonoSingleton<PlayerData>.Instance.GetCurrentChapterRefId()))
        {
            hasExistingGame = true;
            continueBtn.interactable = true;
            continueBtn.image.material.SetColor("_Color0", Color.white);
        }
        else
        {
            hasExistingGame = false;
            continueBtn.interactable = false;
            continueBtn.image.material.SetColor("_Color0", new Color(0.1f, 0.1f, 0.1f, 0.5f));
        }
    }

    private void CheckForFirstTime()
    {
        // FIRST_TIME defaults to 0, so a fresh install plays the intro.
        if (PlayerPrefs.GetInt("FIRST_TIME", 0) == 0)
        {
            StartCoroutine(FirstTimeIntroCo());
        }
    }

    IEnumerator FirstTimeIntroCo()
    {
        bool isPlaying = true;
        // The cutscene's callback clears isPlaying, which ends the wait loop below.
        UIManager.OpenPanel<CutscenePanel>(new System.Action(() => { isPlaying = false; }), 0f,
            Config.CUTSCENE_GAME_INTRO);
        while (isPlaying)
        {
            yield return null;
        }

        yield return new WaitForSeconds(0.3f);
        UIManager.OpenPanel<GeneralPopupPanel>(null, LocalizationManager.GetLocalizedText("notification10007"), LocalizationManager.GetLocalizedText("applicationStart10001"), "", "");
        // The flag is written only after the cutscene and popup, so leaving during the cutscene
        // plays the intro again on the next launch.
        PlayerPrefs.SetInt("FIRST_TIME", 1);
    }
}
