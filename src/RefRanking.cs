/*
 * Describes one rank tier: its level number, icon, title and the rank points needed to reach it.
 * CompareTo orders tiers by level, lowest first, and GetId turns the level into text for use as
 * the key.
 */
using System;

public class RefRanking : RawData, IComparable<RefRanking>
{
    /// <summary>
    /// 当前Ranking的ID
    /// </summary>
    public readonly int rankingLevel;
    /// <summary>
    /// 当前Ranking的图标
    /// </summary>
    public readonly string rankingIcon;
    /// <summary>
    /// 当前Ranking的称号
    /// </summary>
    public readonly string rankingName;
    /// <summary>
    /// 到达当前称号所需要的Ranking积分
    /// </summary>
    public readonly int pointRequired;

    public RefRanking(int rankingLevel, string rankingIcon, string rankingName, int pointRequired)
    {
        this.rankingLevel = rankingLevel;
        this.rankingIcon = rankingIcon;
        this.rankingName = rankingName;
        this.pointRequired = pointRequired;
    }
    
    public int CompareTo(RefRanking other)
    {
        // Orders only by rankingLevel; pointRequired plays no part. For example, level 2 against
        // level 5 returns -1, so sorting puts lower levels first.
        if(this.rankingLevel == other.rankingLevel)
        {
            return 0;
        }
        else if (this.rankingLevel > other.rankingLevel)
        {
            return 1;
        }
        else
        {
            return -1;
        }
    }
    
    public override string GetId()
    {
        return this.rankingLevel.ToString();
    }
}
