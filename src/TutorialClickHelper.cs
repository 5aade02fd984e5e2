/*
 * Highlights a screen point for a tutorial click: HelpClickTarget shows the overlay, places and
 * scales the button and its mask at the target, and types the hint out character by character. The
 * skiped flag, shared by the typing coroutine and the click handlers, drives a two-step click. A
 * click while the hint is still typing only finishes it at once; once typing is done or skipped,
 * the next target click runs the callback, hides the overlay and detaches the listener.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TutorialClickHelper : TutorialHelper
{
    public GameObject containerObj;
    public GameObject buttonMaskObj;
    public TextMeshProUGUI panelText;
    public Button button;

    private Action onClick;
    
    private bool skiped = false;
    
    [Sirenix.OdinInspector.Button("Test")]
    public void HelpClickTarget(Vector2 pos, string hint, float size, Action onClick)
    {
        // Reset before the coroutine starts; a leftover true would show the hint at once and let
        // the first click complete the step.
        skiped = false;
        containerObj.SetActive(true);
        StartCoroutine(PopupTextCo(hint));
        // The Vector2 target converts to a Vector3 with z = 0.
        IndicatorPos = pos;
        button.transform.localScale = Vector3.one * size;
        buttonMaskObj.transform.localScale = Vector3.one * size;
        this.onClick = onClick;
        button.onClick.AddListener(OnClickOnTarget);
    }

    private void OnClickOnTarget()
    {
        if (skiped)
        {
            onClick.Invoke();
            containerObj.SetActive(false);
            panelText.text = "";
            // Removing the listener keeps a later HelpClickTarget from stacking a second handler
            // on the same button.
            button.onClick.RemoveListener(OnClickOnTarget);
        }
        else
        {
            skiped = true;
        }
    }

    /// <summary>
    /// Background clicks only speed up the text; they never complete the step.
    /// </summary>
    public void OnClickOnBg()
    {
        skiped = true;
    }
    
    public Vector3 IndicatorPos
    {
        set
        {
            button.transform.position = value;
            buttonMaskObj.transform.position = value;
        }
    }
    
    /// <summary>
    /// Rich text tags from '&lt;' to '&gt;' are gathered in bufferText and appended together with
    /// the next visible character, so the label never shows half a tag: "&lt;b&gt;Hi" displays
    /// "&lt;b&gt;H", then "&lt;b&gt;Hi". Each visible non-space character waits 0.1 s of real time,
    /// unaffected by time scale, unless skipped.
    /// </summary>
    private IEnumerator PopupTextCo(string textToDisplay)
    {
        string typedStr = "";
        string bufferText = "";
        bool inBuffer = false;
        for (int index = 0; index < textToDisplay.Length; index++)
        {
            char c = textToDisplay[index];

            if (inBuffer)
            {
                if (c == '>')
                {
                    inBuffer = false;
                }
                
                bufferText += c.ToString();
            }
            else
            {
                if (c == '<')
                {
                    inBuffer = true;
                    bufferText = "";
                    bufferText += c.ToString();
                }
                else
                {
                    if (!string.IsNullOrEmpty(bufferText))
                    {
                        typedStr += bufferText;
                        bufferText = "";
                    }
                    
                    typedStr += c.ToString();
                    
                    panelText.text = typedStr;
                    if (c != ' ' && !skiped)
                    {
                        yield return new WaitForSecondsRealtime(0.1f);
                    }
                }
            }
            
            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(SFXType.Talk_female);
        }

        // Marks typing as finished so the next target click completes the step.
        skiped = true;
    }
}
