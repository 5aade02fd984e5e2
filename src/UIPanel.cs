/*
 * Base for UI panels: on Awake each one registers with UIManager, runs the PanelAwake hook and
 * hides itself, and it deregisters when destroyed. OpenPanel shows the panel and slides it from
 * hidePos to showPos; ClosePanel slides it back and AfterClosePanelAnimEnd then hides it and runs
 * OnClosed. Clicks arrive through ProcessClick, which panels ignore while animating is set.
 */
using UnityEngine;

public abstract class UIPanel : MonoBehaviour
{
    /// <summary>
    /// Seconds each slide takes, on unscaled time so that a paused game still animates.
    /// </summary>
    const float animDuration = 0.3f;

    protected bool animating;
    private bool closing;

    protected virtual Vector3 showPos => Vector3.zero;
    protected virtual Vector3 hidePos => new Vector3(0, -2000, 0);

    private void Awake()
    {
        UIManager.RegisterPanel(this);
        this.PanelAwake();
        gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        UIManager.DeRegisterPanel(this);
    }

    public virtual void PanelAwake()
    {
    }

    public abstract void ProcessClick(string clickName);

    public void OpenPanel(params object[] param)
    {
        // A close still sliding out is finished first, so it cannot hide the reopened panel.
        if (closing)
        {
            iTween.Stop(gameObject);
            AfterClosePanelAnimEnd();
        }
        // Active before OnOpened, so panels can start coroutines there.
        gameObject.SetActive(true);
        transform.localPosition = hidePos;
        animating = true;
        iTween.MoveTo(gameObject, iTween.Hash("position", showPos, "islocal", true, "time", animDuration,
            "ignoretimescale", true, "oncomplete", "AfterOpenPanelAnimEnd", "oncompletetarget", gameObject));
        OnOpened(param);
    }

    public virtual void ClosePanel()
    {
        iTween.Stop(gameObject);
        closing = true;
        animating = true;
        iTween.MoveTo(gameObject, iTween.Hash("position", hidePos, "islocal", true, "time", animDuration,
            "ignoretimescale", true, "oncomplete", "AfterClosePanelAnimEnd", "oncompletetarget", gameObject));
    }

    void AfterOpenPanelAnimEnd()
    {
        animating = false;
    }

    protected void AfterClosePanelAnimEnd()
    {
        closing = false;
        animating = false;
        gameObject.SetActive(false);
        OnClosed();
    }

    protected virtual void OnOpened(params object[] param)
    {
    }

    protected virtual void OnClosed()
    {
    }
}
