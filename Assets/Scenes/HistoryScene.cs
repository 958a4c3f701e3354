using UnityEngine;

/// <summary>
/// Past runs: the scrolling list PastRunsManager fills with PastRunEntry rows, Back and Sort (its
/// label the first child), and the run popup in the child order OpenPopup reads (avatar, title,
/// scroll view whose content holds labels, numbers, a divider and the cards).
/// </summary>
public static class HistoryScene
{
    public static void Build()
    {
        Transform c = AfterRun.Screen();
        PastRunsManager manager = Make.Object<PastRunsManager>("Past Runs Manager");
        Make.Text(c, "Title", "历史", 0, 850, 900, 150, 80);
        manager.Content = AfterRun.ScrollView(c, "Runs View", 0, 0, 1000, 1400, 100);
        manager.BackButton = Make.Button(c, "Back Button", "返回", manager.BackButtonTapped, -250, -820, 400).gameObject;
        manager.SortButton = Make.Button(c, "Sort Button", "", manager.SortButtonTapped, 250, -820, 400).gameObject;

        GameObject popup = Make.Image(c, "Popup", 0, 0, 950, 1500).gameObject;
        Make.Collider(popup, 950, 1500);
        Make.Image(popup.transform, "Popup Avatar", -300, 600, 200, 200);
        Make.Text(popup.transform, "Popup Title", "", 100, 600, 600, 120, 50);
        GameObject content = AfterRun.ScrollView(popup.transform, "Popup View", 0, -50, 900, 1000, 300);
        Make.Text(content.transform, "Popup Labels", "经验\n金币\n遭遇战\n行进距离\n分数", -200, -120, 400, 250);
        Make.Text(content.transform, "Popup Numbers", "", 200, -120, 400, 250);
        Make.Image(content.transform, "Popup Divider", 0, -240, 800, 4);
        Make.Text(content.transform, "Popup Cards", "", 0, -250, 800, 100);
        Make.Button(popup.transform, "Close Popup Button", "关闭", manager.ClosePopup, 0, -650);
        popup.SetActive(false);
        manager.Popup = popup;
    }
}
