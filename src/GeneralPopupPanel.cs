/*
 * A reusable popup that shows a title and a message and, on YES or NO, calls a named method on the
 * panel that opened it. OnOpened takes the caller panel, the title, the content and the two method
 * names. Equal names, usually both empty, switch to a single OK button; otherwise confirm and
 * cancel are shown. ProcessClick invokes the matching name on the caller, and any click closes the
 * popup; OnClosed then clears the stored names and panel.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GeneralPopupPanel : UIPanel
{
    public TextMeshProUGUI title;
    public TextMeshProUGUI content;
    public Button confirmBtn;
    public Button cancelBtn;
    
    public Button okBtn;

    private string onSubmit;
    private string onCancel;

    private UIPanel callbackPanel;

    protected override void OnOpened(params object[] param)
    {
        callbackPanel = param.GetValue(0) as UIPanel;
        title.text = param.GetValue(1) as string;
        content.text = param.GetValue(2) as string;
        onSubmit = param.GetValue(3) as string;
        onCancel = param.GetValue(4) as string;

        confirmBtn.GetComponentInChildren<TextMeshProUGUI>().text = LocalizationManager.GetLocalizedText("general10002");
        cancelBtn.GetComponentInChildren<TextMeshProUGUI>().text = LocalizationManager.GetLocalizedText("general10001");
        okBtn.GetComponentInChildren<TextMeshProUGUI>().text = LocalizationManager.GetLocalizedText("general10003");
        
        if (onCancel == onSubmit)
        {
            confirmBtn.gameObject.SetActive(false);
            cancelBtn.gameObject.SetActive(false);
            okBtn.gameObject.SetActive(true);
        }
        else
        {
            confirmBtn.gameObject.SetActive(true);
            cancelBtn.gameObject.SetActive(true);
            okBtn.gameObject.SetActive(false);
        }
    }

    protected override void OnClosed()
    {
        onSubmit = "";
        onCancel = "";
        callbackPanel = null;
    }

    public override void ProcessClick(string clickName)
    {
        if (clickName == "YES" && !string.IsNullOrEmpty(onSubmit))
        {
            // Unity's Invoke finds the method by name, private methods included, so renaming a
            // handler such as OnWatchAdPopupConfirm stops its popup from calling it; an empty name
            // means nothing is called.
            callbackPanel?.Invoke(onSubmit, 0f);
        }

        if (clickName == "NO" && !string.IsNullOrEmpty(onCancel))
        {
            callbackPanel?.Invoke(onCancel, 0f);
        }

        MonoSingleton<AudioManager>.Instance.PlaySoundEffect(SFXType.Button);
        UIManager.ClosePanel<GeneralPopupPanel>();
    }
}
