/*
 * Base for equippable tools. LoadData must run first: it stores the definition and parses its
 * config string into named integers. After that, subclasses read settings through GetConfigValue
 * and implement the use and equip hooks.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class ToolBase : ScriptableObject
{
    protected RefTool data;
    protected Dictionary<string, int> config;
    
    public abstract void Use();
    public abstract void OnEquipped();
    public abstract void OnUnequipped();

    public virtual void LoadData(RefTool toolData)
    {
        data = toolData;
        config = ClientUtil.StringToIntDictionary(toolData.config);
    }

    protected int GetConfigValue(string configName)
    {
        if (!config.TryGetValue(configName, out int value))
        {
            // A missing key yields 0, which the tool subclasses treat as no bonus.
            return 0;
        }
        
        return value;
    }

    public bool CanUse()
    {
        // Only tools whose type is exactly "ACTIVE" can be used; the comparison is case-sensitive.
        return data.type == "ACTIVE";
    }
}
