/*
 * Plays a cutscene as a sequence of localized event texts typed out one character at a time,
 * waiting for a SKIP click between events. SKIP during typing shows the rest of the text at once,
 * and SKIP between events moves on. CLOSE stops the typing and finishes at once. Otherwise, after
 * the last text and one more click, the finish callback runs after the delay given on open.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System;

public class CutscenePanel : UIPanel
{
    public TextMeshProUGUI cutsceneText;
    public Image cutsceneImg;
    private Action onFinishCallback;
    private float callbackDelay;
    private String cutsceneToPlay;

    private bool skip;
    private bool isTyping;
    private bool paused;

    protected override void OnOpened(params object[] param)
    {
        onFinishCallback = (Action)param.GetValue(0);
        // The delay must be passed as a boxed float, because unboxing a boxed int as float throws.
        callbackDelay = (float)param.GetValue(1);
        cutsceneToPlay = (string)param.GetValue(2);
        StartCoroutine(TypeTextDelayCo());
    }


    public override void ProcessClick(string clickName)
    {
        if (clickName == "SKIP")
        {
            if (isTyping)
            {
                skip = true;
            }
            else
            {
                paused = false;
            }
        }else if (clickName == "CLOSE")
        {
            StopAllCoroutines();
            OnCutsceneFinish();
        }
    }

    private void OnCutsceneFinish(){
        onFinishCallback?.Invoke();
        UIManager.ClosePanel<CutscenePanel>();
    }

    private IEnumerator TypeTextDelayCo(){
        paused = false;
        List<SFXType> typeSounds = new List<SFXType>()
        {
            SFXType.TypeWriter_1,
            SFXType.TypeWriter_2,
            SFXType.TypeWriter_3,
            SFXType.TypeWriter_4,
            SFXType.TypeWriter_5,
            SFXType.TypeWriter_6,
        };
        RefCutscene cutscene = GameData.Instance.GetRefCutsceneById(cutsceneToPlay);
        string typedStr = "";
        string textToDisplay = "";
        foreach (var eventRefId in cutscene.eventList)
        {
            // paused is set after each event and cleared only by a SKIP click, so every text after
            // the first waits for a click.
            while (paused)
            {
                yield return null;
            }
            isTyping = true;
            skip = false;
            typedStr = "";
            RefEvent refEvent = GameData.Instance.GetRefEventById(eventRefId);
            textToDisplay = LocalizationManager.GetLocalizedText(refEvent.eventDesc);
            for (int i = 0; i < textToDisplay.Length; i++)
            {
                typedStr += textToDisplay[i].ToString();
                cutsceneText.text = typedStr;
                // Spaces and skipped text add no delay, so "Hi there" takes about 0.7 s of real
                // time for its seven non-space characters. A typing sound still plays for every
                // character.
                if (textToDisplay[i] != ' ' && !skip)
                {
                    yield return new WaitForSecondsRealtime(0.1f);
                }
                AudioManager.Instance.PlaySoundEffect(ClientUtil.RandomFromList<SFXType>(typeSounds));
            }

            isTyping = false;
            paused = true;
        }

        while (paused)
        {
            yield return null;
        }
        // Unlike the typing delay, this wait uses scaled time.
        yield return new WaitForSeconds(callbackDelay);
        OnCutsceneFinish();

    }

}
