/*
 * Base for tappable scene views, each one a singleton of its own subclass type. It tracks whether
 * the view is interactable, greying its renderer when it is not, and whether it is visible. A
 * mouse press raises onTrigger only when both flags hold, the pointer is not over a UI element and
 * no UI panel is open.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using Sirenix.OdinInspector;

public class BaseView<T> : MonoSingleton<T> where T : BaseView<T>
{
    public SpriteRenderer viewRenderer;

    protected bool viewActived = true;
    protected bool visible = true;

    public event Action onTrigger;

    public virtual void SetInteractable(bool active)
    {
        viewActived = active;
        if (active)
        {
            viewRenderer.color = Color.white;
        }
        else
        {
            viewRenderer.color = Color.grey;
        }
    }

    public virtual void SetVisible(bool visible)
    {
        this.visible = visible;
        if (visible)
        {
            viewRenderer.gameObject.SetActive(true);
        }
        else
        {
            viewRenderer.gameObject.SetActive(false);
        }
    }

    void OnMouseDown()
    {
        if (visible && viewActived && !EventSystem.current.IsPointerOverGameObject() && !UIManager.HasPanelOpen())
        {
            onTrigger?.Invoke();
        }
    }

    #region Developr

    /// <summary>
    /// These editor buttons call SetVisible to hide or show the view.
    /// </summary>
    [Button("Hide", ButtonSizes.Medium)]
    void Hide()
    {
        SetVisible(false);
    }

    [Button("Show", ButtonSizes.Medium)]
    void Show()
    {
        SetVisible(true);
    }

    #endregion
}
