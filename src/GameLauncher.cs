/*
 * The object the game's scene starts with. Its Start shows the loading screen, loads the game data
 * and the save, then initialises every manager in the order their comments ask for (each after the
 * game data it reads), starts the state machine and opens the StartPanel.
 */
using System.Collections;
using UnityEngine;

public class GameLauncher : MonoBehaviour
{
    public LoadingScreen loadingScreen;

    private IEnumerator Start()
    {
        LoadingOpration operation = new LoadingOpration();
        loadingScreen.Open(operation);

        yield return MonoSingleton<GameData>.Instance.LoadDataCo(operation);
        MonoSingleton<PlayerData>.Instance.LoadData(operation);

        yield return MonoSingleton<AudioManager>.Instance.InitCo();
        yield return EffectManager.InitCo();
        yield return LocalizationManager.InitCo();
        yield return ToolManager.InitCo();
        yield return MonoSingleton<GestureManager>.Instance.InitCo();

        TutorialManager.Init();
        AchievementManager.Init();
        RewardManager.Init();
        MonoSingleton<EventManager>.Instance.Init();
        MonoSingleton<GameManager>.Instance.Init();

        loadingScreen.Close();
        UIManager.OpenPanel<StartPanel>();
    }
}
