/*
 * The room between levels: on entry it shows the level on the calendar, makes the door, mailbox,
 * achievement wall, calendar and clock interactable, activates the Shop button (in the tutorial
 * chapter, switches it off) and refreshes the coin and tool HUDs. Each level starts with the chapter's levelStartDialogue; in the tutorial
 * chapter the level's LOAD_OUT_READY tutorials follow it, and their onCompletes are carried out
 * here. The mailbox opens the newspaper, the wall the achievement panel and the door starts
 * GameState; the three trigger handlers live only between Enter and Exit.
 */
using System.Collections;
using UnityEngine;

public class LoadoutState : AState
{
    private RefChapter currentChapter;

    public override void Enter(AState from, params object[] param)
    {
        // Each subscription here is matched by a removal in Exit.
        MonoSingleton<MailBoxView>.Instance.onTrigger += HandleMailBoxViewTriggered;
        MonoSingleton<AchievementWallView>.Instance.onTrigger += HandleAchievementWallViewTriggered;
        MonoSingleton<DoorView>.Instance.onTrigger += HandleDoorViewTriggered;

        currentChapter = MonoSingleton<GameData>.Instance.GetRefChapterById(MonoSingleton<PlayerData>.Instance.GetCurrentChapterRefId());

        MonoSingleton<CalenderView>.Instance.UpdateDisplay();
        MonoSingleton<ItemView>.Instance.SetVisible(false);

        MonoSingleton<CalenderView>.Instance.SetInteractable(true);
        MonoSingleton<ClockView>.Instance.SetInteractable(true);
        MonoSingleton<DoorView>.Instance.SetInteractable(true);
        MonoSingleton<AchievementWallView>.Instance.SetInteractable(true);
        MonoSingleton<MailBoxView>.Instance.SetInteractable(true);

        // In the tutorial chapter the shop opens only through an ACTIVATE_SHOP_BTN step; a continued
        // game comes here with the button still on from the start.
        if (!currentChapter.isTutorial)
        {
            UIManager.ActivateButton(ButtonType.Shop);
        }
        else
        {
            UIManager.DeactiveateButton(ButtonType.Shop);
        }

        UIManager.RefreshHud<CoinHud>(false);
        UIManager.RefreshHud<ToolHUD>();

        CoroutineHandler.StartStaticCoroutine(LevelStartCo());
    }

    public override void Exit(AState to)
    {
        MonoSingleton<MailBoxView>.Instance.onTrigger -= HandleMailBoxViewTriggered;
        MonoSingleton<AchievementWallView>.Instance.onTrigger -= HandleAchievementWallViewTriggered;
        MonoSingleton<DoorView>.Instance.onTrigger -= HandleDoorViewTriggered;

        MonoSingleton<CalenderView>.Instance.SetInteractable(false);
        MonoSingleton<ClockView>.Instance.SetInteractable(false);
        MonoSingleton<DoorView>.Instance.SetInteractable(false);
        MonoSingleton<AchievementWallView>.Instance.SetInteractable(false);
        MonoSingleton<MailBoxView>.Instance.SetInteractable(false);

        UIManager.DeactiveateButton(ButtonType.Shop);
    }

    #region EVENT_LISTENERS
    private void HandleMailBoxViewTriggered()
    {
        UIManager.OpenPanel<NewsPaperPanel>();
    }

    private void HandleAchievementWallViewTriggered()
    {
        MonoSingleton<AchievementWallView>.Instance.OpenPanel();
    }

    private void HandleDoorViewTriggered()
    {
        MonoSingleton<DoorView>.Instance.StartGame();
    }
    #endregion

    #region PRIVATES
    IEnumerator LevelStartCo()
    {
        // The previous state may switch here from a panel's close callback before that panel
        // closes, so the dialogue opens a frame later.
        yield return null;

        bool closed = false;
        UIManager.OpenPanel<DialoguePanel>((System.Action)(() => closed = true), currentChapter.levelStartDialogue, null, RelationShip.DEFAULT);
        while (!closed) yield return null;

        if (!currentChapter.isTutorial)
        {
            yield break;
        }

        // A continued game has not loaded the tutorial scene that the helpers' markers come from.
        if (!TutorialManager.IsTutorialSceneReady)
        {
            yield return TutorialManager.LoadTutorialSceneCo();
        }

        foreach (RefTutorial tutorial in TutorialManager.GetTutorialListByLevel(MonoSingleton<PlayerData>.Instance.GetCurrentLevelIndex()))
        {
            if (tutorial.triggerCondition != RefTutorial.TriggerCondition.LOAD_OUT_READY)
            {
                continue;
            }
            yield return TutorialManager.PlayTutorialCo(tutorial);
            // Stops once the door has left this state.
            if (MonoSingleton<GameManager>.Instance.topState != this)
            {
                yield break;
            }
            DoTutorialComplete(tutorial);
        }
    }

    private void DoTutorialComplete(RefTutorial tutorial)
    {
        switch (tutorial.onComplete)
        {
            case RefTutorial.OnComplete.ACTIVATE_SHOP_BTN:
                UIManager.ActivateButton(ButtonType.Shop);
                break;
            case RefTutorial.OnComplete.OPEN_SHOP_BTN:
                UIManager.ProcessUIButtonClick(ButtonType.Shop);
                break;
            case RefTutorial.OnComplete.BUY_TOOL:
                // Goes through the open shop as the player's BUY click would.
                Object.FindObjectOfType<ShopPanel>().ProcessClick("BUY_" + tutorial.onCompleteParam["TOOL"]);
                break;
            case RefTutorial.OnComplete.EQUIP_TOOL:
                Object.FindObjectOfType<ShopPanel>().ProcessClick("EQUIPETOOL_" + tutorial.onCompleteParam["TOOL"]);
                break;
            case RefTutorial.OnComplete.CLOSE_PANEL:
                // ShopPanel is the only panel a loadout tutorial opens.
                UIManager.ClosePanel<ShopPanel>();
                break;
            case RefTutorial.OnComplete.LOAD_GAME_STATE:
                MonoSingleton<DoorView>.Instance.StartGame();
                break;
            case RefTutorial.OnComplete.NONE:
                break;
            default:
                Debug.LogError("Unhandled loadout tutorial onComplete:" + tutorial.onComplete);
                break;
        }
    }
    #endregion
}
