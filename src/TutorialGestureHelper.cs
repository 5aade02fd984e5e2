/*
 * Runs a draw-this-gesture tutorial step: HelpDrawGesture shows the hint and animation, activates
 * the recognizer and listens to the detector. Each recognition result is checked against the
 * expected gesture id. A match invokes the callback and hides everything again, while any other
 * attempt leaves the step open.
 */
using System;
using TMPro;
using UnityEngine;

public class TutorialGestureHelper : TutorialHelper
{
    public GestureRecognizer.Recognizer recognizer;
    public GestureRecognizer.DrawDetector detector;
    public TextMeshProUGUI helpText;
    public Animator helpAnimation;
    public GameObject container;

    private Action onComplete;
    private String gestureRefId;
    
    public void HelpDrawGesture(string gestureRefId, string hint, Action onComplete)
    {
        container.SetActive(true);
        helpAnimation.enabled = true;
        recognizer.gameObject.SetActive(true);
        detector.OnRecognize.AddListener(HandleGestureRecognized);
        helpText.text = hint;
        this.onComplete = onComplete;
        this.gestureRefId = gestureRefId;
    }

    public void HandleGestureRecognized(GestureRecognizer.RecognitionResult result)
    {
        // An empty result means nothing was recognized, so the id check is skipped.
        if (result != GestureRecognizer.RecognitionResult.Empty)
        {
            Debug.Log(result.gesture.id);
            if (gestureRefId == result.gesture.id)
            {
                Debug.Log("recongize");
                onComplete.Invoke();
                // Detaching the listener stops further drawings from calling onComplete again.
                detector.OnRecognize.RemoveListener(HandleGestureRecognized);
                helpAnimation.enabled = false;
                recognizer.gameObject.SetActive(false);
                container.SetActive(false);
            }
        }
        
        // Drawn lines are cleared after every attempt, matched or not, so each try starts on a
        // blank canvas.
        detector.ClearLines();
        detector.UpdateLines();
    }
}
