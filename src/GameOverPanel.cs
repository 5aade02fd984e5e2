/*
 * Shows the end-of-level results in two stages. First a win or fail banner appears and waits for a
 * SKIP click. Then a panel slides in and reveals the numbers one after another. OnOpened copies
 * nine positional parameters into fields, and OpenPanelCo drives the sequence with animating set
 * throughout. The skiped flag is shared: the banner waits for it, and ShowMainPanelCo reads it for
 * its pause lengths. CONTINUE works only once canClose is set at the end, and it invokes the
 * caller's callback before closing.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using TMPro;

public class GameOverPanel : UIPanel
{
    //PAGE 1 
    [Header("Reference")]
    public Button continueBtn;
    //TOP AREA
    public Image progressionFill;
    public TextMeshProUGUI ratingText;
    public TextMeshProUGUI repairPercentText;
    //BOTTOM AREA
    public TextMeshProUGUI progressionText;
    public TextMeshProUGUI durationText;
    public TextMeshProUGUI repairedCountText;
    public TextMeshProUGUI totalGainText;
    public TextMeshProUGUI totalLostText;
    public Transform panelRoot;
    
    [Header("Localization")]
    public Image winTitle;
    public Image failTitle;
    public TextMeshProUGUI panelTitle;
    public TextMeshProUGUI progressionTitle;
    public TextMeshProUGUI durationTitle;
    public TextMeshProUGUI repairCountTitle;
    public TextMeshProUGUI incomeTitle;
    public TextMeshProUGUI coinLostTitle;

    private GameObject winLostPanel;
    bool success;
    /// <summary>
    /// Result values copied from the open parameters; useCount is the number shown as the duration.
    /// </summary>
    RateType rateType;//Rate Type
    float repairPercentage;
    float progression;
    float useCount;
    int repairedCount;
    int totalIcome;
    int totalLost;
    private System.Action onClosed;
    private RefChapter currentChatper;
    private int currentLevel;
    /// <summary>
    /// Keeps CONTINUE inert until the whole reveal has finished.
    /// </summary>
    private bool canClose=false;
    /// <summary>
    /// Set by SKIP and reset to false when each banner starts.
    /// </summary>
    private bool skiped = false;
    public override void ProcessClick(string clickName)
    {
        // The callback runs before the panel closes; a null callback is allowed.
        if(clickName == "CONTINUE" && canClose)
        {
            onClosed?.Invoke();
            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(SFXType.Button);
            UIManager.ClosePanel<GameOverPanel>();
        }
        if (clickName == "SKIP")
        {
            skiped = true;
        }
    }
    
   protected override void OnOpened(params object[] param)
    {
        // The chapter and level are read now for the tutorial check at the end of the reveal.
        currentLevel = MonoSingleton<PlayerData>.Instance.GetCurrentLevelIndex();
        currentChatper =
            MonoSingleton<GameData>.Instance.GetRefChapterById(MonoSingleton<PlayerData>.Instance
                .GetCurrentChapterRefId());
        
        canClose = false;
        continueBtn.interactable = false;
        // The results panel is parked and hidden so that it does not show during the banner.
        panelRoot.localPosition = hidePos;
        panelRoot.gameObject.SetActive(false);
        SetupStaticText();
        // Parameter order: callback, success, rating, repair fraction, progression fraction, use
        // count, repaired count, income, loss. Each cast throws on a mismatched type; the use
        // count must be a boxed int, so passing 10f instead of 10 throws.
        onClosed = (Action)param.GetValue(0);
        success = (bool)param.GetValue(1);
        rateType = (RateType)param.GetValue(2);
        repairPercentage = (float)param.GetValue(3);
        progression = (float)param.GetValue(4);
        useCount = (int)param.GetValue(5);
        repairedCount = (int)param.GetValue(6);
        totalIcome = (int)param.GetValue(7);
        totalLost = (int)param.GetValue(8);
        StartCoroutine(OpenPanelCo(param));
    }

   IEnumerator OpenPanelCo(params object[] param)
   {
       animating = true;
       if (success)
       {
           MonoSingleton<AudioManager>.Instance.PlaySoundEffect( SFXType.Victory);
           yield return PlaySuccessAnimation();    
       }
       else
       {
           MonoSingleton<AudioManager>.Instance.PlaySoundEffect(SFXType.Gameover_1);
           yield return PlayFailAnimation();
       }

       // Placeholders are reset each time so that a reused panel starts blank before the reveal.
       ratingText.text = "?";
       repairPercentText.text = String.Format(LocalizationManager.GetLocalizedText("gameoverPanel10004"),0);
       progressionText.text = "";
       progressionFill.fillAmount = 0;
       durationText.text = "-";
       repairedCountText.text = "-";
       totalGainText.text = "-"; 
       totalLostText.text = "-"; 
       panelRoot.localPosition = hidePos;
       panelRoot.gameObject.SetActive(true);
       iTween.MoveTo(panelRoot.gameObject,iTween.Hash("ignoretimescale",true, "position",showPos,"islocal",true,"time",0.5f,"easetype",iTween.EaseType.easeOutQuad));
       yield return new  WaitForSeconds(1);
       yield return ShowMainPanelCo();
       canClose = true;
       continueBtn.interactable = true;
       animating = false;
   }
   /// <summary>
   /// The fill bar tweens from 0 to progression over 2 s, calling UpdateFillBar each step, while
   /// PlayScoreSoundCo ticks over the same 2 s. The figures are then filled in one by one as the
   /// coroutine goes on.
   /// </summary>
   IEnumerator ShowMainPanelCo()
   {
       //update FillBar
       iTween.ValueTo(gameObject,iTween.Hash("from",0.0f,
           "to",progression,"time",2.0f,"easetype",iTween.EaseType.linear,"onupdatetarget",
           gameObject,"onupdate",nameof(UpdateFillBar)));
       StartCoroutine(PlayScoreSoundCo());
       //fill Duration
       durationText.text = useCount.ToString();
       yield return new WaitForSeconds(skiped?0:1);
       repairedCountText.text = repairedCount.ToString();
       yield return new WaitForSeconds(skiped?0:1);
       totalGainText.text = totalIcome.ToString();
       yield return new WaitForSeconds(skiped?0:1);
       totalLostText.text = totalLost.ToString();
        yield return new WaitForSeconds(skiped?0:1);
        //update RepairText
        var timer = 0f;
        string toDisplay = LocalizationManager.GetLocalizedText("gameoverPanel10004");
        // Counts the repair percentage up over 0.5 s: with repairPercentage 0.9 at timer 0.25, it
        // shows ceil(45) = 45.
        while (timer<0.5f)
        {
            repairPercentText.text = String.Format(toDisplay,Mathf.CeilToInt((timer/0.5f)*repairPercentage*100));
            timer+=Time.deltaTime;
            yield return null;
        }
        // The loop stops short of its last step: the full figure is shown at the end.
        repairPercentText.text = String.Format(toDisplay,Mathf.CeilToInt(repairPercentage*100));
        //update Rating
        ratingText.text = rateType.ToString();
        // In tutorial chapters, each tutorial for this level with a GAME_SUCCESS trigger plays in
        // turn, only after a win, and all of them finish before Continue is enabled.
        if (currentChatper.isTutorial)
        {
            var tutorials = TutorialManager.GetTutorialListByLevel(currentLevel);
            foreach (var tutorial in tutorials)
            {
                if (tutorial.triggerCondition== RefTutorial.TriggerCondition.GAME_SUCCESS && success)
                {
                    yield return TutorialManager.PlayTutorialCo(tutorial);
                }
            }
        }
        yield return new WaitForSeconds(0.5f);
    }

    /// <summary>
    /// Scales the win banner up from zero with an elastic ease, then waits at least 1 s and until
    /// SKIP. Resetting skiped first stops an earlier click from passing the banner at once.
    /// </summary>
    IEnumerator PlaySuccessAnimation()
    {
        skiped = false;
        winLostPanel = winTitle.transform.parent.gameObject;
        winLostPanel.SetActive(true);
        winLostPanel.transform.localScale = Vector3.zero;
        iTween.ScaleTo(winLostPanel,iTween.Hash("scale",Vector3.one,"islocal",true,"time",1.0f,"easetype",iTween.EaseType.easeOutElastic,"ignoretimescale",true));
        yield return new WaitForSeconds(1f);
        while (!skiped)
        {
            yield return null;
        }
        winLostPanel.SetActive(false);
    }

    IEnumerator PlayFailAnimation()
    {
        skiped = false;
        winLostPanel = failTitle.transform.parent.gameObject;
        winLostPanel.SetActive(true);
        // The fail banner slides from hidePos to showPos instead of scaling.
        winLostPanel.transform.localPosition = hidePos;
        winLostPanel.SetActive(true);
        iTween.MoveTo(winLostPanel, iTween.Hash("ignoretimescale", true, "position", showPos, "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.easeOutQuad));
        yield return new WaitForSeconds(1f);
        while (!skiped)
        {
            yield return null;
        }
        winLostPanel.SetActive(false);
    }

    void SetupStaticText()
    {
        panelTitle.text = LocalizationManager.GetLocalizedText("gameoverPanel10003");
        progressionTitle.text = LocalizationManager.GetLocalizedText("gameoverPanel10005");
        durationTitle.text =LocalizationManager.GetLocalizedText("gameoverPanel10006");
        repairCountTitle.text =LocalizationManager.GetLocalizedText("gameoverPanel10007");
        incomeTitle.text=LocalizationManager.GetLocalizedText("gameoverPanel10008");
        coinLostTitle.text=LocalizationManager.GetLocalizedText("gameoverPanel10009");
    }

    /// <summary>
    /// Called by iTween through the method name, which nameof keeps in step; the text rounds down,
    /// so 0.456 shows "45%".
    /// </summary>
    void UpdateFillBar(float value)
    {
        progressionFill.fillAmount = value;
        progressionText.text = $"{Mathf.FloorToInt(value * 100)}%";
    }

    /// <summary>
    /// The timer advances a fixed 0.1 per tick rather than real time, so about 20 ticks play across
    /// the 2 s fill.
    /// </summary>
    IEnumerator PlayScoreSoundCo()
    {
        float timer = 0;
        float timeNeed = 2f;
        while (timer<timeNeed)
        {
            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(SFXType.Talk_female);
            timer+= 0.1f;
            yield return new WaitForSeconds(0.1f);
        }
        
    }
    /// <summary>
    /// Inspector button that opens the panel with sample values and a null callback; the use count
    /// 10 is passed as an int to match the cast in OnOpened.
    /// </summary>
    [Sirenix.OdinInspector.Button("show panel")]
    void ShowGameOverPanel(bool success)
    {
        var rateType = RateType.A;
        var repairedPercentage = 0.9f;
        var progression = 0.9f;
        var repairCount = 20;
        var resultCoin = 210;
        var consumedCoin = 160;
        UIManager.OpenPanel<GameOverPanel>(null,success,rateType,repairedPercentage,progression,10,repairCount,resultCoin,
            consumedCoin);
    }
}
