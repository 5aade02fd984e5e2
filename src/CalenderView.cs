/*
 * Shows the current level index over the chapter's total level count, for example 3/10, or a dash
 * when the player has no current chapter.
 */
using TMPro;

public class CalenderView : BaseView<CalenderView>
{
    public TextMeshProUGUI display;

    public void UpdateDisplay()
    {
        if (string.IsNullOrEmpty(MonoSingleton<PlayerData>.Instance.GetCurrentChapterRefId()))
        {
            display.text = "-";
            return;
        }

        var chapter = MonoSingleton<GameData>.Instance.GetRefChapterById(MonoSingleton<PlayerData>.Instance.GetCurrentChapterRefId());
        var levelIndex = MonoSingleton<PlayerData>.Instance.GetCurrentLevelIndex();
        display.text = string.Format("{0}/{1}", levelIndex, chapter.totalLevel);
    }
}
