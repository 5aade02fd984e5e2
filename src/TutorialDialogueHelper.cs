/*
 * Shows a tutorial dialogue panel at an upper or lower anchor, optionally cutting a hole over a
 * point of interest, and types the hint out while keeping rich text tags whole. A single button
 * handles presses. The first press while text is typing shows it all; a press after typing has
 * finished or been skipped invokes the callback, hides the container and detaches the listener.
 * The skiped flag is the state shared between the typing coroutine and the button handler.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class TutorialDialogueHelper : TutorialHelper
{
    public Transform upPosition;
    public Transform downPosition;
    public Transform panel;
    public UnityEngine.GameObject containerObj;
    public GameObject buttonMaskObj;
    public TextMeshProUGUI panelText;
    public Button button;

    private Action onClick;
    
    private bool skiped = false;
    
    public void HelpDialogue(string hint, string positionType, Action onClick, bool showHole = false, Vector3 holePos = default(Vector3), float size = 1f)
    {
        // The hole mask is set on or off on every call, so a hole from an earlier dialogue does
        // not linger.
        if (showHole)
        {
            buttonMaskObj.SetActive(true);
            buttonMaskObj.transform.position = holePos;
            buttonMaskObj.transform.localScale = Vector3.one * size;
        }
        else
        {
            buttonMaskObj.SetActive(false);
        }

        // Reset before typing starts so the first press only skips the text.
        skiped = false;
        // "UP" selects the upper anchor; any other value, including null, selects the lower one.
        panel.transform.position = positionType == "UP" ? upPosition.position : downPosition.position;
        containerObj.SetActive(true);
        StartCoroutine(PopupTextCo(hint));
        this.onClick = onClick;
        button.onClick.AddListener(OnClickOnBg);
    }

    private void OnClickOnBg()
    {
        if (skiped)
        {
            onClick.Invoke();
            containerObj.SetActive(false);
            // panelText is not cleared here; the next dialogue overwrites it once its first
            // visible character is typed.
            button.onClick.RemoveListener(OnClickOnBg);
        }
        else
        {
            skiped = true;
        }
    }
    
    /// <summary>
    /// Tags between '&lt;' and '&gt;' are held back and added with the following visible character,
    /// so "&lt;i&gt;Ok" shows "&lt;i&gt;O", then "&lt;i&gt;Ok". Real-time 0.1 s pauses follow every
    /// visible non-space character until skiped turns true.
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
            
            // Plays on every loop pass, including tag characters and after a skip.
            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(SFXType.Talk_female);
        }

        // Typing is finished, so the next press completes the dialogue.
        skiped = true;
    }
}
