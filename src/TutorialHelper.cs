/*
 * Base for tutorial helpers: each one registers with TutorialManager in Awake and unregisters in
 * OnDestroy, so the manager knows about a helper for as long as its object exists. ShowTutorial
 * does nothing unless a subclass overrides it.
 */
using UnityEngine;

public abstract class TutorialHelper : MonoBehaviour
{
    private void Awake()
    {
        TutorialManager.AddHelper(this);
    }

    private void OnDestroy()
    {
        TutorialManager.RemoveHelper(this);
    }
    
    public virtual void ShowTutorial(params object[] param)
    {
        
    }
}
