/*
 * Shows one customer's dialogue as pages typed out letter by letter, then may run level tutorials
 * before reporting back to the caller. OnOpened reads a callback, a customer id, format arguments
 * and a relationship from its parameters and starts PopupTextCo. PopupTextCo picks a dialogue key
 * by relationship, localizes and formats it, and splits it on '@' into pages. The coroutine and
 * ProcessClick share the isTyping, skip and paused flags: a SKIP click while a page is typing
 * finishes that page at once, and a SKIP click after typing moves on. OnDialogueFinish is the
 * single exit, reached either at the end of the coroutine or through FORCE_CLOSE.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DialoguePanel : UIPanel
{
    public TextMeshProUGUI mainDialogue;
    public TextMeshProUGUI mainSpeaker;
    public CanvasGroup overflowMark;
    
    public TextMeshProUGUI relationshipText;

    private bool isTyping;
    private bool skip;
    private bool paused;
    private Action onFinishCallback;
    private List<string> toReplace;
    private string customerRefId;

    private RefChapter currentChapter;
    private RelationShip relationship;
    private int currentLevel;

    protected override void OnOpened(params object[] param)
    {
        // Parameters are positional: 0 is the callback, 1 the customer ref id, 2 an optional
        // replacement list and 3 the relationship. Index 3 is unboxed directly, so it must hold a
        // RelationShip value, while the others become null if they are missing or of another type.
        onFinishCallback = param.GetValue(0) as Action;
        customerRefId = param.GetValue(1) as string;
        toReplace = param.GetValue(2) as List<string>;
        relationship = (RelationShip)param.GetValue(3);
        
        // Chapter and level are read once, on open; the tutorial check at the end of PopupTextCo
        // uses these stored values.
        currentChapter = MonoSingleton<GameData>.Instance.GetRefChapterById(
            MonoSingleton<PlayerData>.Instance.GetCurrentChapterRefId());
        currentLevel = MonoSingleton<PlayerData>.Instance.GetCurrentLevelIndex();
        
        StartCoroutine(PopupTextCo());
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
        }
        else if (clickName == "FORCE_CLOSE")
        {
            // Stopping all coroutines also cancels any tutorial coroutine this panel is waiting
            // on, and the finish callback still runs.
            StopAllCoroutines();
            OnDialogueFinish();
        }
    }

    private void OnDialogueFinish()
    {
        // The callback runs before the panel closes.
        onFinishCallback?.Invoke();
        UIManager.ClosePanel<DialoguePanel>();
    }

    private string GetRelationshipText()
    {
        switch (relationship)
        {
            case RelationShip.DEFAULT:
                return LocalizationManager.GetLocalizedText("relationship10001");
            case RelationShip.GOOD:
                return LocalizationManager.GetLocalizedText("relationship10002");
            case RelationShip.BAD:
                return LocalizationManager.GetLocalizedText("relationship10003");
            default:
                // Any relationship other than these three throws, which ends PopupTextCo before
                // any text is typed.
                throw new ArgumentOutOfRangeException();
        }
    }

    private string DialogueByRelationShip(RefCustomer customer)
    {
        // The good or bad variant is used only when the customer defines it; an empty variant
        // falls back to defaultDialogue.
        if (relationship == RelationShip.GOOD && !string.IsNullOrEmpty(customer.goodDialogue))
        {
            return customer.goodDialogue;
        }

        if (relationship == RelationShip.BAD && !string.IsNullOrEmpty(customer.badDialogue))
        {
            return customer.badDialogue;
        }

        return customer.defaultDialogue;
    }

    IEnumerator PopupTextCo()
    {
        paused = false;
        string typedStr = "";
        RefCustomer refCustomer = MonoSingleton<GameData>.Instance.GetRefCustomerById(customerRefId);
        string parsedText = LocalizationManager.GetLocalizedText(DialogueByRelationShip(refCustomer));
        relationshipText.text = GetRelationshipText();
        
        if (toReplace != null)
        {
            // Placeholders such as {0} in the localized text are filled from toReplace in order; a
            // placeholder index beyond the list's length makes string.Format throw.
            parsedText = string.Format(parsedText, toReplace.Select(x => x.ToString()).ToArray());
        }

        // Each '@' starts a new page, so "Hi@Bye" gives two pages, and each page is typed into an
        // empty box.
        string[] splitText = parsedText.Split('@');

        foreach (string dialogueText in splitText)
        {
            // Waits for the click that ends the previous page; before the first page paused is
            // already false.
            while (paused)
            {
                yield return null;
            }

            isTyping = true;
            skip = false;
            typedStr = "";
            mainSpeaker.text = LocalizationManager.GetLocalizedText(refCustomer.customerName);
            
            string bufferText = "";
            bool inBuffer = false;
            // Text between '<' and '>' is gathered in bufferText and written only together with
            // the next visible character, so a rich-text tag never shows half-typed: for "a<i>b"
            // the box shows "a", then "a<i>b".
            for (int j = 0; j < dialogueText.Length; j++)
            {
                char nextCharacter = dialogueText[j];
                if (inBuffer)
                {
                    if (nextCharacter == '>')
                    {
                        inBuffer = false;
                    }

                    bufferText += nextCharacter.ToString();
                }
                else if (nextCharacter == '<')
                {
                    inBuffer = true;
                    bufferText = "";
                    bufferText += nextCharacter.ToString();
                }
                else
                {
                    if (!string.IsNullOrEmpty(bufferText))
                    {
                        typedStr += bufferText;
                        bufferText = "";
                    }

                    typedStr += nextCharacter.ToString();
                    mainDialogue.text = typedStr;
                    // Spaces, and every character after a skip, are written without the 0.1 s
                    // wait; that wait uses real time, so it keeps running when the time scale is
                    // zero.
                    if (nextCharacter != ' ' && !skip)
                    {
                        yield return new WaitForSecondsRealtime(0.1f);
                    }
                }

                // The typing sound plays for every character, spaces and tag characters included.
                MonoSingleton<AudioManager>.Instance.PlaySoundEffect(refCustomer.typeSfx);
            }

            isTyping = false;
            // Setting paused here makes the next page, or the tutorial step after the last page,
            // wait for a SKIP click.
            paused = true;
        }

        while (paused)
        {
            yield return null;
        }
        
        // Tutorials triggered IN_DIALOGUE for the stored level run one after another, only in
        // tutorial chapters and only while the top game state is a GameState.
        if (currentChapter.isTutorial && MonoSingleton<GameManager>.Instance.topState is GameState)
        {
            List<RefTutorial> tutorials = TutorialManager.GetTutorialListByLevel(currentLevel);

            foreach (RefTutorial tutorial in tutorials.Where(t => t.triggerCondition == RefTutorial.TriggerCondition.IN_DIALOGUE))
            {
                yield return TutorialManager.PlayTutorialCo(tutorial);
            }
        }
        
        OnDialogueFinish();
    }
}
