/*
 * Runs the game as a stack of states, with one shared instance per state type, and ticks only the
 * top state each frame unless paused. Init pushes EmptyState so the stack is not empty when
 * SwitchState replaces the top. PauseGame only stops ticking, while PauseTime and ResumeTime set
 * Time.timeScale, which stalls scaled-time timers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameManager : MonoSingleton<GameManager>
{
    /// <summary>
    /// Throws when the stack is empty, that is, before Init.
    /// </summary>
    public AState topState { get { return stateStack[stateStack.Count - 1]; } }
    protected List<AState> stateStack = new List<AState>();
    protected Dictionary<Type, AState> stateDict = new Dictionary<Type, AState>();
    private bool paused;

    private void Awake()
    {
        // Each state exists once. Pushing or switching to a type reuses this instance, so it keeps
        // its fields between visits.
        stateDict.Add(typeof(MenuState), new MenuState());
        stateDict.Add(typeof(LoadoutState), new LoadoutState());
        stateDict.Add(typeof(GameState), new GameState());
        stateDict.Add(typeof(ResultState), new ResultState());
        stateDict.Add(typeof(EmptyState), new EmptyState());
    }

    private void Update()
    {
        if (stateStack.Count > 0 && !paused)
        {
            stateStack[stateStack.Count - 1].Tick();
        }
    }

    public void Init()
    {
        paused = false;
        PushState<EmptyState>();
    }

    public void SwitchState<T>(params object[] param) where T : AState
    {
        var toState = FindState<T>();
        if (toState == null)
        {
            Debug.LogError("Can't find the state named " + typeof(T));
            return;
        }

        Debug.Log("<color=yellow> Swtiched to:" + typeof(T) + "</color>");
        // The old state exits knowing its successor. The new state then enters with the old one as
        // its source and the caller's params, before the top slot is swapped.
        stateStack[stateStack.Count - 1].Exit(toState);
        toState.Enter(stateStack[stateStack.Count - 1], param);
        stateStack.RemoveAt(stateStack.Count - 1);
        stateStack.Add(toState);
    }

    private T FindState<T>() where T : AState
    {
        if (!stateDict.TryGetValue(typeof(T), out AState state))
        {
            return null;
        }
        return state as T;
    }

    private void PopState()
    {
        // The bottom state is never popped.
        if (stateStack.Count < 2)
        {
            Debug.LogError("Can't pop states, only one in stack.");
            return;
        }
        stateStack[stateStack.Count - 1].Exit(stateStack[stateStack.Count - 2]);
        stateStack[stateStack.Count - 2].Enter(stateStack[stateStack.Count - 2]);
        stateStack.RemoveAt(stateStack.Count - 1);
    }

    private void PushState<T>() where T : AState
    {
        if (!stateDict.TryGetValue(typeof(T), out AState toState))
        {
            Debug.LogError("Can't find the state named " + name);
            return;
        }
        // The first pushed state enters with a null source.
        if (stateStack.Count > 0)
        {
            stateStack[stateStack.Count - 1].Exit(toState);
            toState.Enter(stateStack[stateStack.Count - 1]);
        }
        else
        {
            toState.Enter(null);
        }
        stateStack.Add(toState);

        Debug.Log("<color=yellow> Pushed to:" + typeof(T) + "</color>");

    }

    public void PauseGame()
    {
        paused = true;
    }

    public void ResumeGame()
    {
        paused = false;
    }

    public void PauseTime()
    {
        Time.timeScale = 0;
    }

    public void ResumeTime()
    {
        Time.timeScale = 1;
    }
}

public abstract class AState
{
    /// <summary>
    /// The hooks default to doing nothing, so states override only what they need.
    /// </summary>
    public virtual void Enter(AState from, params object[] param) { }
    public virtual void Exit(AState to) { }
    public virtual void Tick() { }
}
