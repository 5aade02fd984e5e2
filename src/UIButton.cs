/*
 * Forwards clicks on the attached Button to UIManager together with the button type set in the
 * inspector. It registers itself with UIManager on Awake, deregisters when destroyed, and listens
 * for clicks only while enabled.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class UIButton : MonoBehaviour
{
    public ButtonType type;

    Button button;

    void Awake()
    {
        button = GetComponent<Button>();
        UIManager.RegisterButton(this);
    }

    void OnDestroy()
    {
        UIManager.DeRegisterButton(this);
    }

    void OnEnable()
    {
        button.onClick.AddListener(OnClick);
    }

    void OnDisable()
    {
        button.onClick.RemoveListener(OnClick);
    }

    public void SetActivate(bool isOn)
    {
        button.interactable = isOn;
    }

    void OnClick()
    {
        UIManager.ProcessUIButtonClick(type);
    }
}
