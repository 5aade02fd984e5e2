/*
 * Animates the sliding door between its closed and open points with a sound. When the door is not
 * interactable, it also hides the door button and greys the frame. StartGame switches the game to
 * GameState only while the door is interactable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// 雙開門

public class DoorView : BaseView<DoorView>
{
    public SpriteRenderer doorBtnRenderer;

    public SpriteRenderer doorFrameRenderer;

    public Transform doorClosePos;

    public Transform doorOpenPos;

    public void Stop()
    {
        iTween.Stop(viewRenderer.gameObject);
        viewRenderer.transform.position = doorClosePos.position;
    }

    /// <summary>
    /// The coroutine waits as long as the move lasts, so callers can yield until the door has
    /// finished moving.
    /// </summary>
    public IEnumerator DoorOpenCo()
    {
        MonoSingleton<AudioManager>.Instance.PlaySoundEffect(SFXType.Window_open);

        viewRenderer.transform.position = doorClosePos.position;
        iTween.MoveTo(viewRenderer.gameObject, doorOpenPos.position, Config.DOOR_OPEN_DURATION);
        yield return new WaitForSeconds(Config.DOOR_OPEN_DURATION);
    }

    public IEnumerator PlayDoorCloseAnimationCo()
    {
        MonoSingleton<AudioManager>.Instance.PlaySoundEffect(SFXType.Window_open);

        viewRenderer.transform.position = doorOpenPos.position;
        iTween.MoveTo(viewRenderer.gameObject, doorClosePos.position, Config.DOOR_CLOSE_DURATION);
        yield return new WaitForSeconds(Config.DOOR_CLOSE_DURATION);
    }

    public override void SetInteractable(bool active)
    {
        base.SetInteractable(active);

        doorBtnRenderer.gameObject.SetActive(active);
        if (active)
        {
            doorFrameRenderer.color = Color.white;
        }
        else
        {
            doorFrameRenderer.color = Color.grey;
        }
    }

    public void StartGame()
    {
        // The check on the top state means a tap while GameState is already on top does not switch
        // to it again.
        if (viewActived && !(MonoSingleton<GameManager>.Instance.topState is GameState))
        {
            MonoSingleton<GameManager>.Instance.SwitchState<GameState>();
        }
    }
}
