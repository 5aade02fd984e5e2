/*
 * Holds one immutable tool definition, with every field set once by the constructor and identified
 * by toolRefId. Tools are ordered by the rank they require, so a sorted list runs from lowest to
 * highest rankRequired. The config string is parsed into named integer settings by
 * ToolBase.LoadData.
 */
using System;

[Serializable]
public class RefTool : RawData, IComparable<RefTool>
{
    public readonly string toolRefId;
    public readonly string assetName;
    public readonly string comment;
    public readonly string className;
    public readonly string toolName;
    public readonly string toolDesc;
    public readonly string type;
    public readonly int maxQty;
    public readonly int price;
    public readonly string config;
    public readonly int rankRequired;
    
    public RefTool(string toolRefId, string assetName, string toolName, string toolDesc, string className, string type, int maxQty, int price, string config, int rankRequired, string comment)
    {
        this.toolRefId = toolRefId;
        this.assetName = assetName;
        this.comment = comment;
        this.className = className;
        this.toolName = toolName;
        this.toolDesc = toolDesc;
        this.type = type;
        this.maxQty = maxQty;
        this.price = price;
        this.config = config;
        this.rankRequired = rankRequired;
    }

    public override string GetId()
    {
        return toolRefId;
    }

    public int CompareTo(RefTool other)
    {
        // Equal ranks compare as 0; the next branch is reached only when ranks differ, so it acts
        // as a strict less-than: 3 against 5 gives -1, and 5 against 3 gives 1.
        if (other.rankRequired == rankRequired)
        {
            return 0;
        }

        if (rankRequired <= other.rankRequired)
        {
            return -1;
        }

        return 1;
    }
}
