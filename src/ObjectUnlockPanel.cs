/*
 * Pops up a description and icon for something just unlocked, scaling the card from nothing to
 * full size with an elastic ease.
 */
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using TMPro;

public class ObjectUnlockPanel : UIPanel
{
    public Transform scaleRoot;
    public Transform rotationRoot;
    public Image icon;
    public TextMeshProUGUI desc;
    public override void ProcessClick(string clickName)
    {
        if (animating)
        {
            return;
        }
        if(clickName == "CLOSE"){
            UIManager.ClosePanel<ObjectUnlockPanel>();
        }
    }

    protected override void OnOpened(params object[] param)
    {
        AudioManager.Instance.PlaySoundEffect(SFXType.Ending_unlock);
        // Expects the description string and then the sprite.
        desc.text = (string)param.GetValue(0);
        icon.sprite = (Sprite)param.GetValue(1);
        scaleRoot.localScale = Vector3.zero;
        // Runs for one second and ignores the time scale, so it plays even when the time scale is
        // zero.
        iTween.ScaleTo(scaleRoot.gameObject, iTween.Hash(
            "scale", Vector3.one,
            "islocal", true,
            "time", 1f,
            "easetype",iTween.EaseType.easeOutElastic,
            "ignoretimescale",true,
		    "oncompletetarget", gameObject
        ));


    }

    /// <summary>
    /// Inspector button that feeds the panel a text and a sprite directly, without the panel
    /// manager.
    /// </summary>
    [Sirenix.OdinInspector.Button("Test")]
    private void Test(string text, Sprite sprite){
        OnOpened(text, sprite);
    }
}
