/*
 * Draws the countdown clock as a radial fill with a pivot rotated to match it. Whenever the value
 * rises between calls, a gain label bounces up and then hides. A golden overlay is toggled
 * separately through UpdateView.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Sirenix.OdinInspector;

public class ClockView : BaseView<ClockView>
{
    public Transform pivot;
    public Image fill;
    public TextMeshProUGUI diffText;
    public GameObject goldenOverlay;

    Vector3 showPos = new Vector3(0.32f, 2.25f, 0f);
    Vector3 hidePos = new Vector3(0.32f, 1.65f, 0f);

    void Awake()
    {
        diffText.enabled = false;
    }

    /// <summary>
    /// Starts high so that the first SetPercentage call never counts as a gain.
    /// </summary>
    float lastFrameCurrent = 999f;

    #region Update View

    public void SetPercentage(float current, int max)
    {
        if (current > lastFrameCurrent)
        {
            PlayIncreaseAnim(current - lastFrameCurrent);
        }

        // With current 30 and max 60, the fill is 0.5 and the pivot turns to 180 degrees.
        fill.fillAmount = current / max;
        Vector3 newEuler = pivot.localEulerAngles;
        newEuler.z = fill.fillAmount * 360;
        pivot.localEulerAngles = newEuler;
        lastFrameCurrent = current;
    }

    void PlayIncreaseAnim(float amount)
    {
        // A hide still pending from an earlier gain must not hide this one.
        CancelInvoke("HideWithDelay");
        diffText.enabled = true;
        // The gain is rounded up, so 2.1 shows as "+ 3" followed by localized text.
        diffText.text = ("+ " + Mathf.CeilToInt(amount) + LocalizationManager.GetLocalizedText("general10008"));
        diffText.transform.localPosition = hidePos;
        iTween.MoveTo(diffText.gameObject, iTween.Hash(
            "oncomplete", "OnDiffAnimationComplete",
            "oncompletetarget", gameObject,
            "ignoretimescale", true,
            "position", showPos,
            "islocal", true,
            "time", 0.5f,
            "easetype", iTween.EaseType.easeOutBounce
        ));
    }

    public void UpdateView(bool golden)
    {
        goldenOverlay.SetActive(golden);
    }

    void OnDiffAnimationComplete()
    {
        // The label stays up for 0.3 seconds after the bounce ends, then it is hidden.
        Invoke("HideWithDelay", 0.3f);
    }

    void HideWithDelay()
    {
        diffText.enabled = false;
    }

    #endregion
}
