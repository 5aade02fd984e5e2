/*
 * Drives the main menu: on entry it resets the room's views and HUDs, shows the journal,
 * collection and forum objects, and saves player data. If an ending is passed in, it also loads
 * that ending's icon and announces the unlock. Choosing a chapter in the journal fills player data
 * for that chapter. It then chains the intro cutscene, the intro dialogue, an optional reward
 * panel and the switch to LoadoutState, each step started from the previous one's close callback.
 * The selectedChapter field carries the chapter through these callbacks, and the three trigger
 * handlers live only between Enter and Exit.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TapTap.AccountUI;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;


public class MenuState : AState
{
    /// <summary>
    /// Assigned only by PrepareChapterData; the cutscene, dialogue and reward steps read it later,
    /// so it must be set before OnChapterSelected checks isTutorial.
    /// </summary>
    private RefChapter selectedChapter;

    public override void Enter(AState from, params object[] param)
    {
        // Each subscription here is matched by a removal in Exit; without that pairing, a second
        // visit to the menu would add a second handler and each click would run it twice.
        MonoSingleton<JournalBookView>.Instance.onTrigger += HandleBookViewTriggered;
        MonoSingleton<CollectionView>.Instance.onTrigger += HandleCollectionViewTriggered;
        MonoSingleton<ForumView>.Instance.onTrigger += HandleForumViewTriggered;

        MonoSingleton<AudioManager>.Instance.SwitchBackgroundMusic(BGMType.Profix_main_theme);
        // 從其他state退出的時候可能會影響到
        UnlockManager.ClearCurrentData();
        TutorialManager.UnLoadTutorialScene();

        UIManager.RefreshHud<CoinHud>(false);
        UIManager.HideHUD<ToolHUD>();
        UIManager.HideHUD<ItemStatusHUD>();
        UIManager.DeactiveateButton(ButtonType.Shop);

        MonoSingleton<ItemView>.Instance.Stop();
        MonoSingleton<DoorView>.Instance.Stop();
        MonoSingleton<CustomerView>.Instance.Stop();
        MonoSingleton<ActionBarView>.Instance.ClearActionDisplay();

        MonoSingleton<ItemView>.Instance.SetVisible(false);
        // 重設 time display
        MonoSingleton<CalenderView>.Instance.UpdateDisplay();
        MonoSingleton<ClockView>.Instance.SetPercentage(0f, 1);

        MonoSingleton<JournalBookView>.Instance.SetVisible(true);
        MonoSingleton<CollectionView>.Instance.SetVisible(true);
        MonoSingleton<ForumView>.Instance.SetVisible(true);

        MonoSingleton<CalenderView>.Instance.SetInteractable(false);
        MonoSingleton<ClockView>.Instance.SetInteractable(false);
        MonoSingleton<DoorView>.Instance.SetInteractable(false);
        MonoSingleton<AchievementWallView>.Instance.SetInteractable(false);
        MonoSingleton<MailBoxView>.Instance.SetInteractable(false);

        MonoSingleton<PlayerData>.Instance.SaveData();

        // param[0] must be a RefEnding; ResultState passes one only when an ending is completed
        // for the first time, so with no parameter no unlock panel opens.
        if (param.Length > 0)
        {
            RefEnding ending = (RefEnding)param[0];
            // The key is built from endingIcon, e.g. icon "end_a" gives
            // "CutsceneSprite/end_a.png"; the panel opens in the Completed callback, after Enter
            // has already returned.
            Addressables.LoadAssetAsync<Sprite>(string.Format("CutsceneSprite/{0}.png", ending.endingIcon)).Completed += op =>
            {
                // The localized template objectUnlockPanel10001 receives the localized ending name
                // as its {0} argument.
                UIManager.OpenPanel<ObjectUnlockPanel>(
                    string.Format(LocalizationManager.GetLocalizedText("objectUnlockPanel10001"), LocalizationManager.GetLocalizedText(ending.endingName)),
                    op.Result);
            };

        }
    }

    public override void Exit(AState to)
    {
        MonoSingleton<JournalBookView>.Instance.onTrigger -= HandleBookViewTriggered;
        MonoSingleton<CollectionView>.Instance.onTrigger -= HandleCollectionViewTriggered;
        MonoSingleton<ForumView>.Instance.onTrigger -= HandleForumViewTriggered;


        UIManager.ShowHUD<ToolHUD>();
    }

    #region EVENT_LISTENERS
    private void HandleBookViewTriggered()
    {
        // OnChapterSelected is handed to the panel as its callback and receives the chosen
        // chapter's id.
        UIManager.OpenPanel<ChapterSelectPanel>(OnChapterSelected);
    }

    private void HandleCollectionViewTriggered()
    {

        UIManager.OpenPanel<CollectionPanel>();
    }

    private void HandleForumViewTriggered()
    {
        Debug.Log("open forum");
        com.taptap.sdk.TapTapSDK.Instance.OpenTapTapForum(TapTapCallbackHandler.config);
    }

    private void OnChapterSelected(string chapterRefId)
    {
        // Hides the menu objects while the chapter intro plays.
        MonoSingleton<JournalBookView>.Instance.SetVisible(false);
        MonoSingleton<CollectionView>.Instance.SetVisible(false);
        MonoSingleton<ForumView>.Instance.SetVisible(false);

        // Must run first: it assigns selectedChapter, which the isTutorial check below reads, and
        // it sets the current level to 1.
        PrepareChapterData(chapterRefId);
        RefChapter chapterData = MonoSingleton<GameData>.Instance.GetRefChapterById(chapterRefId);

        MonoSingleton<AudioManager>.Instance.SwitchBackgroundMusic(BGMType.Narrative_bgm);
        // OnInitCutsceneEnded runs when the intro cutscene closes and continues the chain with the
        // intro dialogue.
        UIManager.OpenPanel<CutscenePanel>(OnInitCutsceneEnded, 1f, chapterData.introCutscene);
        if (selectedChapter.isTutorial)
        {
            // The tutorial scene loads while the cutscene and dialogue play; GoToLoadoutStateCo
            // later waits for IsTutorialSceneReady.
            CoroutineHandler.StartStaticCoroutine(TutorialManager.LoadTutorialSceneCo());
        }

    }
    private void OnInitCutsceneEnded()
    {
        UIManager.OpenPanel<DialoguePanel>(OnDialogueFinish, selectedChapter.introDialogue, null, RelationShip.DEFAULT);


    }
    private void OnDialogueFinish()
    {
        CoroutineHandler.StartStaticCoroutine(GoToLoadoutStateCo());
    }

    IEnumerator GoToLoadoutStateCo()
    {
        // For non-tutorial chapters the condition is false at once; for tutorials it waits one
        // frame at a time until the scene is ready.
        while (!TutorialManager.IsTutorialSceneReady && selectedChapter.isTutorial)
        {
            yield return null;
        }

        // Tutorial chapters skip the reward draw.
        if (!selectedChapter.isTutorial)
        {
            yield return CheckRewardForSelectedChapter();
        }

        MonoSingleton<GameManager>.Instance.SwitchState<LoadoutState>();

    }

    private IEnumerator CheckRewardForSelectedChapter()
    {
        List<RefReward> rewardList = RewardManager.GetRandomRewardListForChapter(selectedChapter.GetId());

        // An empty reward list opens no panel and claims nothing.
        if (rewardList.Count > 0)
        {
            // inPanel is captured by the close callback and polled once per frame, so ClaimReward
            // runs only after the player closes the reward panel.
            bool inPanel = true;
            UIManager.OpenPanel<RewardPanel>(rewardList, () =>
            {
                inPanel = false;
            });
            while (inPanel)
            {
                yield return null;
            }
            RewardManager.ClaimReward(rewardList);
        }

    }

    #endregion

    #region PRIVATES
    private void PrepareChapterData(string chapterRefId)
    {
        selectedChapter = MonoSingleton<GameData>.Instance.GetRefChapterById(chapterRefId);

        MonoSingleton<PlayerData>.Instance.SetCurrentChapterRefId(chapterRefId);
        MonoSingleton<PlayerData>.Instance.SetCurrentLevel(1);
        MonoSingleton<PlayerData>.Instance.AddCurrentCoinAmount(selectedChapter.initCoin);

        // Only tutorial chapters set the story here; other chapters get their story chosen at
        // storyBeginLevel in ResultState.DoEnterNextLevelCo.
        if (selectedChapter.isTutorial)
        {
            MonoSingleton<PlayerData>.Instance.SetCurrentStoryId(selectedChapter.mainStory);
        }

        UIManager.RefreshHud<CoinHud>(false);

        Debug.Log("main story:" + selectedChapter.mainStory);
        Debug.Log("total side story:" + selectedChapter.sideStory.Count);
    }

    #endregion
}
