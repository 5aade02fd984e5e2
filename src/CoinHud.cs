/*
 * Shows the player's coin total and the current level goal, and animates coin changes. Refresh
 * compares the current amount with lastCoinValue. When parameter 0 is true, it plays an effect for
 * the difference and counts the text toward the new value after the coin flight time; otherwise it
 * sets the value at once. Gains send pooled coin images out in random directions and then to
 * target; losses play a broken-item effect sized to the amount.
 */
using System.Collections;
using UnityEngine;
using TMPro;
using Sirenix.OdinInspector;
using UnityEngine.UI;

public class CoinHud : UIHud
{
    /// <summary>
    /// -1 means no baseline yet: the first Refresh takes the current amount, so its diff is 0 and
    /// nothing animates.
    /// </summary>
    private int lastCoinValue=-1;
    public TextMeshProUGUI coinBase;
    public TextMeshProUGUI goalBase;
    public Color positiveColor, negativeColor;
    
    #region CoinAnimation

    public Image coinGainEffect;
    public RectTransform origin,target;
    private Pooler coinPooler = null;

    //Inner Movement
    private float minCoinDistance;
    private float maxCoinDistance;
    //In and Out Animation Position
    private Vector3 hidePos = new Vector3(-600, -95, 0);
    private Vector3 showPos = new Vector3(0, -95, 0);
    private Vector3 outPos = new Vector3(600, -95, 0);
    //Coin particle
    private float coinInDuration = 0.5f;
    private float coinOutDuration = 1.0f;
    /// <summary>
    /// One coin particle per 10 coins, and integer division drops the rest: a gain of 25 gives 2
    /// particles, and a gain of 9 gives none.
    /// </summary>
    private int coinToParticleRatio = 10;
    #endregion
   
    public override void HudAwake()
    {
        coinPooler = new Pooler(coinGainEffect.gameObject,30);
        // The spread scales with screen width: at 1080 pixels a coin travels between about 154 and
        // 270.
        minCoinDistance = Screen.width / 7f;
        maxCoinDistance = Screen.width / 4f;
    }

    public override void Refresh(params object[] param)
    {
        var playAnimation = (bool)param.GetValue(0);
        var newCoinValue = MonoSingleton<PlayerData>.Instance.GetCurrentCoinAmount();
        var currentLevel = MonoSingleton<PlayerData>.Instance.GetCurrentLevelIndex();
        var currentChapter = MonoSingleton<PlayerData>.Instance.GetCurrentChapterRefId();
        var currentChapterData = MonoSingleton<GameData>.Instance.GetRefChapterById(currentChapter);
        // A number goal is shown only at a level above 0 while the top state is a GameState;
        // otherwise a localized placeholder is shown.
        if (currentLevel>0 && MonoSingleton<GameManager>.Instance.topState is GameState)
        {
            var refLevel =MonoSingleton<GameData>.Instance.GetRefLevelByIndexAndSet(
                currentLevel,currentChapterData.levelSet);
            goalBase.text = refLevel.levelGoal.ToString();
        }
        else
        {
            goalBase.text = LocalizationManager.GetLocalizedText("general10007");
        }
        
        if (lastCoinValue == -1)
        {
            lastCoinValue = newCoinValue;
        }
        var diff = newCoinValue - lastCoinValue;
        if (playAnimation)
        {
            PlayDiffAnimation(diff);
            // The delay is coinInDuration + coinOutDuration, 1.5 s, so the number changes as the
            // coins land.
            StartCoroutine(SetDisplayValueDelay(lastCoinValue,newCoinValue,coinInDuration+coinOutDuration));
        }
        else
        {
            SetDisplayValue(newCoinValue);
        }

        // The baseline moves at once, so the next Refresh measures from the new amount even while
        // a delayed count is still running.
        lastCoinValue = newCoinValue;
    }

    void SetDisplayValue(int amount)
    {
        // The colour follows the sign of the total, not the sign of the change.
        Color color = amount >= 0 ? positiveColor : negativeColor;
        coinBase.text = amount.ToString();
        coinBase.color = color;
    }
    IEnumerator SetDisplayValueDelay(int from, int to, float delay)
    {
        yield return new WaitForSeconds(delay);
        coinBase.color = to >= 0 ? positiveColor : negativeColor;
        MonoSingleton<AudioManager>.Instance.PlaySoundEffect(to >= from ? SFXType.Coin_earned : SFXType.Coin_lost);
        // Steps by 10 per frame and then snaps to the exact amount: from 100 to 135 it shows 110,
        // 120, 130, then 135.
        int len = Mathf.Abs(to - from) / 10;
        var reduce = to < from;
        var acc = from;
        for (int i=0;i<len;i++)
        {
            acc += reduce ? -10 : 10;
            coinBase.text = acc.ToString();
            yield return null;
        }
        coinBase.text = to.ToString();
    }

    /// <summary>
    /// Also exposed as an Odin inspector button for testing.
    /// </summary>
    [Button("test")]
    void PlayDiffAnimation(int diff)
    {
        if (diff == 0)
        {
            return;
        }
        else if (diff > 0)//Earn coin play animation
        {
            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(SFXType.Billing);
            for (int i = 0; i < (diff/coinToParticleRatio); i++)
            {
                StartCoroutine(SingleCoinEffectCo());
            }
            return;
        }
        //lose coin play animation
        diff *= -1;
        // A loss of 35 becomes diff 35 and passes 3 to the effect.
        var prefabNum = diff / coinToParticleRatio;
        // The origin's position is treated as a screen point and converted to world space for the
        // effect.
        var parentPos = MonoSingleton<CameraManager>.Instance.MainCamera.ScreenToWorldPoint(origin.position);
        EffectManager.PlayEffect(EffectType.Item_Broken,parentPos,new object[] {prefabNum});
    }

    IEnumerator SingleCoinEffectCo()
    {
     
        // Each coin starts at the origin's local position under the effect image's parent.
        var coin = coinPooler.Get(origin.transform.localPosition,Vector3.one,coinGainEffect.transform.parent);
        var dir = ClientUtil.RandomVector();
        float distance = UnityEngine.Random.Range(minCoinDistance, maxCoinDistance);
        iTween.MoveTo(coin, coin.transform.position + (Vector3)dir * distance, coinInDuration);
        // An extra random wait of up to 0.2 s staggers the return flights.
        yield return new WaitForSeconds(coinInDuration + UnityEngine.Random.Range(0, 0.2f));
        iTween.MoveTo(coin, target.position, coinOutDuration);
        yield return new WaitForSeconds(coinOutDuration);
        // The coin goes back to the pool once its flight time has passed.
        coinPooler.Free(coin);
    }
}
