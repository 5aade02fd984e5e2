/// <summary>
/// Opens the achievement panel on request, but only while the view is interactable.
/// </summary>
public class AchievementWallView : BaseView<AchievementWallView>
{
    public void OpenPanel()
    {
        if (viewActived) UIManager.OpenPanel<AchievementPanel>();
    }
}
