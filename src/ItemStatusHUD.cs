/*
 * Shows the durability of the item being worked on as two bars, an instant fill bar and a slower
 * trailing delay bar, along with the item's price, name and shield number. Refresh takes the
 * current durability and the item, then animates both bars toward the new ratio. Update fades the
 * HUD out when no refresh has come for over a second while autoHide is on.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class ItemStatusHUD : UIHud
{
    public Image delay;
    public Image fill;
    public Image shieldIcon;
    public CanvasGroup canvasGroup;
    public TextMeshProUGUI itemPrice;
    public TextMeshProUGUI shieldText;
    public TextMeshProUGUI itemName;
    public Image shieldOutline;
    private float lastUpdateTime = 0;
   public bool autoHide = true;
    private GameObject container;

    public override void HudAwake()
    {
        // Show and Hide toggle this child, while Update only changes the alpha.
        container = transform.Find("Container").gameObject;
        canvasGroup.alpha = 0;
        fill.fillAmount = 0;
        delay.fillAmount = 0 ;
    }

    private void Update()
    {
        // Alpha is set every frame, so any alpha set elsewhere is overwritten.
        if (Time.time - lastUpdateTime > 1f && autoHide)
        {
            canvasGroup.alpha = 0;
        } else {
            canvasGroup.alpha = 1;
        }
    }
    public override void Refresh(params object[] param)
    {
        // Expects an int durability and then a RefItem.
        int currentHealth = (int)param.GetValue(0);
        RefItem refItem = (RefItem)param.GetValue(1);
        UpdateDisplay(currentHealth, refItem);
    }
    private void UpdateDisplay(int currentHealth, RefItem refItem)
    {
        float totalShield = refItem.itemDurability + Modifier.PERMENANT_DURABILITY_BUFF.Value;
        // Ratio of current to maximum durability, where the maximum includes the permanent buff: 3
        // of 4 plus 1 gives 0.6.
        float newAmount = currentHealth / totalShield;
        lastUpdateTime = Time.time;
        shieldIcon.color = currentHealth == 0? Color.red : Color.white;
        itemPrice.text = MakeItemPriceText(refItem);
        itemName.text = LocalizationManager.GetLocalizedText(refItem.itemName);
        shieldText.text = currentHealth.ToString();
        shieldOutline.enabled = Modifier.PERMENANT_DURABILITY_BUFF.Value != 0;
        // iTween calls the update methods by name, so renaming FillOnUpdateCallBack or
        // DelayOnUpdateCallBack stops the bars. The fill reaches the new value in 0.1 s, while the
        // delay bar eases in over 0.5 s and lags behind.
        iTween.ValueTo(gameObject, iTween.Hash(
            "from", fill.fillAmount,
            "to", newAmount,
            "time", 0.1f,
            "onupdatetarget",gameObject,
            "onupdate","FillOnUpdateCallBack",
            "easetype",iTween.EaseType.linear
        ));
        iTween.ValueTo(gameObject, iTween.Hash(
            "from", delay.fillAmount,
            "to", newAmount,
            "time", 0.5f,
            "onupdatetarget", gameObject,
            "onupdate", "DelayOnUpdateCallBack",
            "easetype", iTween.EaseType.easeInQuart
        ));
    }

    private void DelayOnUpdateCallBack(float newValue){
        delay.fillAmount = newValue;
    }

    private void FillOnUpdateCallBack(float newValue){
        fill.fillAmount = newValue;
    }

    private string MakeItemPriceText(RefItem refItem){
        var priceString = refItem.itemPrice.ToString();
        var income = Modifier.REPAIR_INCOME_MODIFIER.value;
        var lost = Modifier.REPAIR_LOST_MODIFIER.value;
        var refCustomer = GameData.Instance.GetRefCustomerById(refItem.customerId);
        var relationship = UnlockManager.GetRelationshipStateByItem(refItem.GetId());
        // A good relationship scales the income multiplier by the customer's good multiplier, and
        // a bad one scales the loss multiplier by the bad multiplier. Each is appended with one
        // decimal only when above 1, so price 50 with income 1.5 gives
        // "50(<color=green>1.5</color>)".
        if(relationship  == RelationShip.GOOD){
            income = income * refCustomer.goodMult;
        }
        if(relationship == RelationShip.BAD){
            lost = lost * refCustomer.badMult;
        }
        if(income > 1){
            priceString += "(<color=green>" + income.ToString("0.0")+ "</color>)";
        }
        if(lost > 1){
            priceString += "(<color=red>" + lost.ToString("0.0")+ "</color>)";
        }
        return priceString;
    }


    public override void Show(){
        fill.fillAmount = 0;
        delay.fillAmount = 0 ;
        container.SetActive(true);
    }

     public override void Hide(){
        fill.fillAmount = 0;
        delay.fillAmount = 0 ;
        container.SetActive(false);
    }
}
