/*
 * Lists the endings passed as the first open parameter, one spawned cell each. Only endings the
 * player has completed get an icon sprite and a click handler, and clicking one fills a
 * description overlay. CLOSE works in two stages: it hides the overlay first and closes the panel
 * only when no overlay is open. Every click is ignored while animating is set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using UnityEngine.ResourceManagement.AsyncOperations;
using TMPro;
public class EndingProgressPanel : UIPanel
{
    public Transform content;
    public AssetReference progressObj;
    public TextMeshProUGUI panelTitle;
    public GameObject descPanelObj;
    public TextMeshProUGUI descTitle;
    public TextMeshProUGUI descContent;
    public Image descImg;
    
    /// <summary>
    /// Tracks the overlay so that CLOSE knows which stage it is in.
    /// </summary>
    private bool isDescPanelOpen=false;
    public override void ProcessClick(string clickName)
    {
        if (animating)
        {
            return;
        }
        if (clickName == "CLOSE")
        {
            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(SFXType.Button);
            if (isDescPanelOpen)
            {
                descPanelObj.SetActive(false);
                isDescPanelOpen = false;
                return;
            }
            
            UIManager.ClosePanel<EndingProgressPanel>();
        }
    }

    protected override void OnOpened(params object[] param)
    {
        base.OnOpened(param);
        MonoSingleton<AudioManager>.Instance.PlaySoundEffect(SFXType.Book_News_flipping);
        // Sets a generic heading on open; clicking an icon replaces it with that ending's name.
        descTitle.text = LocalizationManager.GetLocalizedText("endingIconPanel10001");
        // Parameter 0 must be a List<RefEnding>, or the cast throws.
        SetDisplayForChapter((List<RefEnding>) param.GetValue(0));
    }

    void SetDisplayForChapter(List<RefEnding> endingDisplayList)
    {
        // Cells from a previous open are removed first; Destroy takes effect at the end of the
        // frame, so iterating the children while destroying them is fine.
        foreach (Transform child in content)
        {
            Destroy(child.gameObject);
        }
        foreach (var refEnding in endingDisplayList)
        {
            
            // Each cell is instantiated asynchronously, and the callback captures this iteration's
            // refEnding.
            progressObj.InstantiateAsync(content).Completed += (op) =>
            {
                var uiObj = op.Result.GetComponent<UIObject>();
                var hasUnlocked = MonoSingleton<PlayerData>.Instance.IsEndingCompleted(refEnding.GetId());
                if (hasUnlocked)
                {
                    var icon = uiObj.TryGetComponent<Image>("endingIcon");
                    var clickBtn = op.Result.GetComponent<Button>();
                    // The sprite address is built from endingIcon, so "abc" loads
                    // "CutsceneSprite/abc.png". The click listener is added only after the sprite
                    // arrives, so a cell cannot be clicked before then.
                    Addressables.LoadAssetAsync<Sprite>(string.Format("CutsceneSprite/{0}.png", refEnding.endingIcon))
                        .Completed += (op2) =>
                        {
                            icon.sprite = op2.Result;
                            clickBtn.onClick.AddListener(() =>
                            {
                                HandleIconButtonClicked(refEnding, op2.Result);
                            });
                        };
                }
                uiObj.Dispose();
            };
        }
    }
    /// <summary>
    /// Fills the overlay with the already loaded sprite and the localized name and description,
    /// then marks it open so the next CLOSE hides only the overlay.
    /// </summary>
    void HandleIconButtonClicked(RefEnding refData, Sprite icon)
    {
        MonoSingleton<AudioManager>.Instance.PlaySoundEffect(SFXType.Button);
        descImg.sprite = icon;
        descContent.text=LocalizationManager.GetLocalizedText(refData.endingDesc);
        descTitle.text = LocalizationManager.GetLocalizedText(refData.endingName);
        isDescPanelOpen = true;
        descPanelObj.SetActive(true);
    }
}
