/*
 * Keeps the tool bar in step with the player's equipped tools. The bar has three positions: one
 * button per equipped tool, each showing the tool icon and either its quantity or a dash, and
 * placeholders for empty spaces. Refresh starts a coroutine that rebuilds the slot objects only
 * when the number of equipped tools changes, then walks the equipped list to swap icons of changed
 * tools and update counts. Clicking a slot asks ToolManager to use the tool and, on success, plays
 * a tool effect with the slot's sprite at the icon's position. Show and Hide toggle a cover object
 * rather than the bar itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.AddressableAssets;

public class ToolHUD : UIHud
{
    /// <summary>
    /// Links a slot's tool data to its icon and quantity text, so later refreshes can compare and
    /// update them in place.
    /// </summary>
    private class ToolSlot
    {
        public RefTool toolData;
        public Image toolIcon;
        public TextMeshProUGUI toolQty;
    }

    public Transform content;
    public Transform cover;
    public AssetReference panelObj;
    public GameObject placeHolder;

    bool isRefreshing = false;

    /// <summary>
    /// Slots are kept in equipped order: index i matches entry i of the equipped tool list.
    /// </summary>
    List<ToolSlot> currentObjList = new List<ToolSlot>();

    Vector3 closePos = new Vector3(0, 0, 0);
    Vector3 openPos = new Vector3(-780, 0, 0);

    public override void Refresh(params object[] param)
    {
        this.StartCoroutine(RefreshCo());
    }

    public void ProcessClickToolBtn(string toolRefId)
    {
        if (ToolManager.TryUseTool(toolRefId))
        {
            ToolSlot clickSlot = null;
            foreach (var toolSlot in currentObjList)
            {
                if (toolSlot.toolData.GetId() == toolRefId)
                {
                    clickSlot = toolSlot;
                    break;
                }
            }

            // The icon's position is converted from screen to world space with the main camera and
            // flattened to z 0 before the effect plays there.
            var pos = MonoSingleton<CameraManager>.Instance.MainCamera.ScreenToWorldPoint(clickSlot.toolIcon.transform.position);
            pos.z = 0;
            EffectManager.PlayEffect(EffectType.Tool_Effect, pos, clickSlot.toolIcon.sprite);
        }
    }

    #region ToolHUD

    IEnumerator RefreshCo()
    {
        // A refresh asked for while another runs waits for it, so only one builds slots at a time.
        while (isRefreshing) yield return null;
        isRefreshing = true;
        List<string> currentEquippedToolList = MonoSingleton<PlayerData>.Instance.GetEquippedToolList();
        // With nothing equipped, all slot objects and placeholders are destroyed and the refresh
        // ends.
        if (currentEquippedToolList.Count == 0)
        {
            currentObjList.Clear();
            foreach (Transform child in content)
            {
                Destroy(child.gameObject);
            }

            isRefreshing = false;
            yield break;
        }

        // The slots are rebuilt only when the count changes. With the same count, tools swapped in
        // place are handled by the loop below.
        if (currentObjList.Count != currentEquippedToolList.Count)
        {
            currentObjList.Clear();
            foreach (Transform child in content)
            {
                Destroy(child.gameObject);
            }

            // There are always three positions. With two tools equipped, two tool slots are
            // spawned and the third position gets a placeholder.
            for (int i = 0; i < 3; i++)
            {
                if (i < currentEquippedToolList.Count)
                {
                    // 裝備的工具
                    var op = panelObj.InstantiateAsync(content, false);
                    // Each spawn is awaited, so slots are created and added in equipped order.
                    yield return op;

                    var obj = op.Result.GetComponent<UIObject>();
                    var toolSlot = new ToolSlot();
                    var toolButton = op.Result.GetComponent<Button>();
                    var toolData = MonoSingleton<GameData>.Instance.GetRefToolById(currentEquippedToolList[i]);
                    var toolIcon = obj.TryGetComponent<Image>("icon");
                    var toolQty = obj.TryGetComponent<TextMeshProUGUI>("qty");
                    toolSlot.toolData = toolData;
                    toolSlot.toolIcon = toolIcon;
                    toolSlot.toolQty = toolQty;
                    toolButton.onClick.AddListener(() =>
                    {
                        ProcessClickToolBtn(toolSlot.toolData.GetId());
                    });

                    // The icon loads asynchronously and is filled in when the load completes,
                    // without holding up the loop.
                    Addressables.LoadAssetAsync<Sprite>(string.Format("ToolSprite/{0}.png", toolData.assetName)).Completed += (op2) =>
                    {
                        toolSlot.toolIcon.sprite = op2.Result;
                    };
                    currentObjList.Add(toolSlot);
                }
                else
                {
                    // 裝備位置的工具
                    Instantiate(placeHolder, content);
                }
            }
        }

        for (int i = 0; i < currentEquippedToolList.Count; i++)
        {
            var currentSlot = currentObjList[i];
            var currenToolData = MonoSingleton<GameData>.Instance.GetRefToolById(currentEquippedToolList[i]);
            // The new data is compared by reference with the data stored in the slot. On a change,
            // the new sprite is loaded and awaited before the slot's data is replaced.
            if (currenToolData != currentSlot.toolData)
            {
                // 換工具了
                var op = Addressables.LoadAssetAsync<Sprite>(string.Format("ToolSprite/{0}.png", currenToolData.assetName));
                yield return op;
                currentSlot.toolIcon.sprite = op.Result;
                currentSlot.toolData = currenToolData;
            }
            // Passive tools show a dash instead of a quantity; all other tools show the player's
            // current count.
            if (currenToolData.type == "PASSIVE")
            {
                // 是被動技能
                currentSlot.toolQty.text = "-";
            }
            else
            {
                var qty = MonoSingleton<PlayerData>.Instance.GetToolQuantityById(currenToolData.GetId());
                currentSlot.toolQty.text = qty.ToString();
            }
        }

        isRefreshing = false;
        yield break;
    }

    /// <summary>
    /// Showing the bar deactivates the cover, and hiding it activates the cover.
    /// </summary>
    public override void Show()
    {
        cover.gameObject.SetActive(false);
    }

    public override void Hide()
    {
        cover.gameObject.SetActive(true);
    }

    #endregion
}
