/*
 * Owns one runtime instance per tool definition and routes equip, unequip and use requests through
 * it. InitCo loads the assets labelled "Tool", clones the one whose asset name matches each
 * definition's className, and keeps the clones keyed by definition. InitCo must finish before the
 * other calls, since they look tools up in that table. Use is gated by a flag toggled by
 * EnableToolUsage and DisableToolUsage, while quantities and the equipped list live in PlayerData.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
public static class ToolManager
{
    static Dictionary<RefTool, ToolBase> tools = new Dictionary<RefTool, ToolBase>();

    public static IEnumerator InitCo()
    {
        Dictionary<string, ToolBase> toolSOList = new Dictionary<string, ToolBase>();

        // The callback runs once per loaded asset; two assets with the same name would make Add
        // throw.
        AsyncOperationHandle<IList<ToolBase>> loadHandle = Addressables.LoadAssetsAsync<ToolBase>("Tool", tool => toolSOList.Add(tool.name, tool));

        yield return loadHandle;

        foreach (RefTool refTool in GameData.Instance.GetRefToolList())
        {
            // Instantiate makes a separate copy per definition, so LoadData writes to that copy
            // rather than to the loaded asset.
            ToolBase toolBase =  Object.Instantiate(toolSOList[refTool.className]);

            toolBase.LoadData(refTool);

            tools.Add(refTool, toolBase);
        }

        // Only the clones are kept; the name lookup is discarded once they are built.
        toolSOList.Clear();

        foreach (string refToolId in PlayerData.Instance.GetEquippedToolList())
        {
            PlayerData.Instance.AddToolQuantity(refToolId, 0);
        }

    }

    static bool toolEnabled = false;

    public static void EnableToolUsage()
    {
        toolEnabled = true;
    }

    public static void DisableToolUsage()
    {
        toolEnabled = false;
    }

    /// <summary>
    /// Checks run in this order: the enabled flag, then stock, then the tool's own CanUse. Stock is
    /// reduced only after all three pass, and before Use runs. Empty stock shows a localized popup,
    /// while disabled usage or a refused CanUse fails with only a log.
    /// </summary>
    public static bool TryUseTool(string toolRefId)
    {
        if(!toolEnabled)
        {
            return false;
        }

        RefTool refTool = GameData.Instance.GetRefToolById(toolRefId);

        if(PlayerData.Instance.GetToolQuantityById(toolRefId) <= 0)
        {
            UIManager.OpenPanel<GeneralPopupPanel>(null, LocalizationManager.GetLocalizedText("notification10007"), LocalizationManager.GetLocalizedText("toolPanel10001"), "", "");

            Debug.Log("no enough tool");

            return false;
        }

        // The indexer throws for a tool missing from the table, unlike GetToolBaseById, which
        // returns null.
        ToolBase toolBase = tools[refTool];

        if (!toolBase.CanUse())
        {
            Debug.Log("tool cannot be activated");

            return false;
        }

        PlayerData.Instance.ReduceToolQuantity(toolRefId,1);

        UIManager.RefreshHud<ToolHUD>();

        AchievementManager.TryUnlockAchievement(RefAchievement.Set.USE_SPECIFIC_TOOL_COUNT,1,refTool.GetId());

        PlayerData.Instance.AddToolUseCount(refTool.GetId(), 1);

        toolBase.Use();

        return true;
    }

    /// <summary>
    /// Does nothing when the tool is already equipped or out of stock; a full equipped list shows a
    /// popup instead.
    /// </summary>
    public static void TryEquipTool(string toolRefId)
    {
        if (PlayerData.Instance.IsToolEquipped(toolRefId))
        {
            return;
        }

        if(PlayerData.Instance.GetToolQuantityById(toolRefId)<=0)
        {
            return;
        }

        if(PlayerData.Instance.IsEquippedToolFull())
        {
            UIManager.OpenPanel<GeneralPopupPanel>(null, "", LocalizationManager.GetLocalizedText("shopPanel10001"), "", "");
            return;
        }


        PlayerData.Instance.AddEquipeTool(toolRefId);

        GetToolBaseById(toolRefId).OnEquipped();

    }

    public static void TryUnEquipTool(string toolRefId)
    {
        if (!PlayerData.Instance.IsToolEquipped(toolRefId))
        {
            return;
        }

        PlayerData.Instance.RemoveEquipeTool(toolRefId);

        GetToolBaseById(toolRefId).OnUnequipped();
    }

    /// <summary>
    /// Unequip callbacks run before the equipped list is cleared, while the list still names the
    /// tools to notify.
    /// </summary>
    public static void ClearAll()
    {
        foreach(string refToolId in PlayerData.Instance.GetEquippedToolList())
        {
            GetToolBaseById(refToolId).OnUnequipped();
        }


        PlayerData.Instance.ClearEquipToolList();

        PlayerData.Instance.ClearToolInventory();
    }

    public static ToolBase GetToolBaseById(string toolRefId)
    {
        RefTool refTool = GameData.Instance.GetRefToolById(toolRefId);

        if (!tools.TryGetValue(refTool, out ToolBase toolBase))
        {
            return null;
        }

        return toolBase;
    }
}
