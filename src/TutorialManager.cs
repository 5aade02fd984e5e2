/*
 * Stores tutorial definitions grouped by level and plays them one at a time through UI helper
 * objects. Init groups and sorts the definitions, and helpers register themselves by type.
 * LoadTutorialSceneCo adds a scene of marker objects and records each marker's screen position by
 * name. PlayTutorialCo pauses the game, hands a helper positions and text taken from the
 * definition's helperParam, and resumes the game only after the helper's callback fires.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;


public static class TutorialManager
{
    static Dictionary<int,List<RefTutorial>> tutorials = new Dictionary<int, List<RefTutorial>>();



    static Dictionary<string, Vector3> refPointDict = new Dictionary<string, Vector3>();

    static Dictionary<System.Type, TutorialHelper> helpers = new Dictionary<System.Type, TutorialHelper>();
    
    public static bool IsTutorialSceneReady { get; private set; }

    public static void Init()
    {
        IsTutorialSceneReady = false;

        tutorials.Clear();

        foreach(RefTutorial refTutorial in GameData.Instance.GetRefTutorialList())
        {
            // Each tutorialLevel gets its own list, created the first time that level is seen.
            if(tutorials.ContainsKey(refTutorial.tutorialLevel)==false)
            {
                tutorials.Add(refTutorial.tutorialLevel, new List<RefTutorial>());
            }

            tutorials[refTutorial.tutorialLevel].Add(refTutorial);
        }

        foreach(List<RefTutorial> levelTutorials in tutorials.Values)
        {
            // List.Sort with no comparer uses RefTutorial's default comparison, which sets the
            // order of each level's steps.
            levelTutorials.Sort();
        }
    }

    #region UIHelper

    public static void AddHelper(TutorialHelper ui)
    {
        // One helper is allowed per concrete type; registering a second helper of the same type
        // throws.
        helpers.Add(ui.GetType(), ui);
    }

    public static void RemoveHelper(TutorialHelper ui)
    {
        helpers.Remove(ui.GetType());
    }

    #endregion


    #region TutorialScene

    public static IEnumerator LoadTutorialSceneCo()
    {
        refPointDict.Clear();


        // The scene is loaded additively only when the name lookup gives null; otherwise the
        // already loaded scene is reused.
        if (SceneManager.GetSceneByName("Tutorial").name==null)
        {
            yield return SceneManager.LoadSceneAsync("Tutorial",LoadSceneMode.Additive);

            yield return new WaitForEndOfFrame();
        }


        GameObject sceneRoot = GameObject.FindGameObjectWithTag("Tutorial");

        Camera mainCamera = CameraManager.Instance.MainCamera;

        foreach(Transform trans in sceneRoot.transform)
        {
            // Markers that follow the UI are resized and given a fixed-update wait before their
            // position is read, so the recorded point comes after Resize.
            if(trans.GetComponent<OnResizeFollowUI>()!=null)
            {
                trans.GetComponent<OnResizeFollowUI>()?.Resize();

                yield return new WaitForFixedUpdate();
            }

            // Positions are converted from world to screen through the main camera; two markers
            // with the same name make Add throw.
            refPointDict.Add(trans.name, mainCamera.WorldToScreenPoint(trans.position));
        }


        IsTutorialSceneReady = true;
    }

    public static void UnLoadTutorialScene()
    {
        if (SceneManager.GetSceneByName("Tutorial").name != null)
        {
            SceneManager.UnloadSceneAsync("Tutorial");
        }

        refPointDict.Clear();

        IsTutorialSceneReady = false;
    }

    public static Vector3 GetTutorialRefScreenPosition(string refName)
    {
        // Throws for a name not recorded by LoadTutorialSceneCo, so that coroutine must finish
        // first; IsTutorialSceneReady reports whether it has.
        return refPointDict[refName];
    }

    #endregion


    public static List<RefTutorial> GetTutorialListByLevel(int level)
    {
        // Throws for a level that has no tutorials.
        return tutorials[level];
    }

    /// <summary>
    /// Keys read from helperParam depend on the helper. CLICK needs MASK_POS, DIALOGUE and SIZE.
    /// DIALOGUE needs DIALOGUE, POSITION and SHOW_MASK, plus MASK_POS and SIZE only when SHOW_MASK
    /// parses as true. GESTURE needs GESTURE and DIALOGUE.
    /// </summary>
    public static IEnumerator PlayTutorialCo(RefTutorial tutorial,params object[] param)
    {
        bool wait = true;

        GameManager.Instance.PauseGame();

        switch (tutorial.tutorialHelper)
        {
            case RefTutorial.TutorialHelper.CLICK:
                GetHelper<TutorialClickHelper>().HelpClickTarget(GetTutorialRefScreenPosition(tutorial.helperParam["MASK_POS"]),tutorial.helperParam["DIALOGUE"], float.Parse(tutorial.helperParam["SIZE"]),()=> {

                    wait = false;

                });
                break;
            case RefTutorial.TutorialHelper.DIALOGUE:
                bool hasMask = bool.Parse(tutorial.helperParam["SHOW_MASK"]);

                GetHelper<TutorialDialogueHelper>().HelpDialogue(tutorial.helperParam["DIALOGUE"],tutorial.helperParam["POSITION"],()=> {
                    
                    wait = false;
                }, hasMask, hasMask ? GetTutorialRefScreenPosition(tutorial.helperParam["MASK_POS"]) : Vector3.zero, hasMask ? float.Parse(tutorial.helperParam["SIZE"]) : 1 );
                break;
            case RefTutorial.TutorialHelper.GESTURE:
                GetHelper<TutorialGestureHelper>().HelpDrawGesture(tutorial.helperParam["GESTURE"],tutorial.helperParam["DIALOGUE"],()=> {
                    
                    wait = false;
                });
                break;

        }

        // Polls once per frame until the helper's completion callback clears wait.
        while (wait)
        {
            yield return null;
        }

        GameManager.Instance.ResumeGame();

    }

    static T GetHelper<T>() where T : TutorialHelper
    { 
        return helpers[typeof(T)] as T;
    }
}
