/// <summary>
/// 剧情新闻消息表格
/// </summary>
public class RefNewsPaper : RawData
{
    /// <summary>
    /// 新闻ID
    /// </summary>
    public string newsPaperRefId;
    /// <summary>
    /// 当前新闻属于哪个章节
    /// </summary>
    public string inChapterRefId;
    /// <summary>
    /// 是否是剧情新闻
    /// </summary>
    public bool isStoryNews;
    /// <summary>
    /// 报纸出版社
    /// </summary>
    public string newsPublisher;
    /// <summary>
    /// 报纸标题
    /// </summary>
    public string newsTitle;
    /// <summary>
    /// 游戏广告宣传语
    /// </summary>
    public string newsFlavourText;
    /// <summary>
    /// 游戏广告宣传语字体颜色 (Format #&lt;COLOR_CODE&gt;)
    /// </summary>
    public string flavorTextColor;

    public RefNewsPaper(string newsPaperRefId, string inChapterId, bool isStoryNews, string newsPublisher, string newsTitle, string newsFlavourText, string flavorTextColor)
    {
        this.newsPaperRefId = newsPaperRefId;
        this.inChapterRefId = inChapterId;
        this.isStoryNews = isStoryNews;
        this.newsPublisher = newsPublisher;
        this.newsTitle = newsTitle;
        this.newsFlavourText = newsFlavourText;
        this.flavorTextColor = flavorTextColor;
    }
    
    public override string GetId()
    {
        return this.newsPaperRefId;
    }
}
